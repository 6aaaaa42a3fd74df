<%@ Page Language="C#" Inherits="Example.SupplierBasePage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>供应商基础信息</title></head>
<body>
    <form id="form1" runat="server">
        <h1>供应商基础信息</h1>
        <dx:LinqServerModeDataSource ID="LSMDSourceMain" runat="server" ContextTypeName="Example.ExampleDataContext" TableName="Suppliers"
            EnableInsert="true" EnableUpdate="true" EnableDelete="true" />
        <dx:ASPxGridView ID="gridView" runat="server" DataSourceID="LSMDSourceMain" KeyFieldName="id">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="name" Caption="名称" />
                <dx:GridViewDataTextColumn FieldName="phone" Caption="电话" />
                <dx:GridViewDataTextColumn FieldName="credit" Caption="信用额度" />
                <dx:GridViewDataComboBoxColumn FieldName="active" Caption="启用">
                    <PropertiesComboBox>
                        <Items>
                            <dx:ListEditItem Text="是" Value="True" />
                            <dx:ListEditItem Text="否" Value="False" />
                        </Items>
                    </PropertiesComboBox>
                </dx:GridViewDataComboBoxColumn>
            </Columns>
        </dx:ASPxGridView>
        <p>组合框列：<dx:ASPxLabel ID="ComboColumns" runat="server" /></p>
        <p><a href="?all=1">全部</a> <a href="suppliers.aspx">返回</a></p>
    </form>
</body>
</html>
