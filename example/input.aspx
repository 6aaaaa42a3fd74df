<%@ Page Language="C#" Inherits="Example.InputPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>商品录入</title></head>
<body>
    <form id="form1" runat="server">
        <h1>商品录入</h1>
        <p><dx:ASPxButton ID="InStockButton" runat="server" Text="只看有库存" OnClick="InStockButton_Click" />
           <dx:ASPxButton ID="PostBackButton" runat="server" Text="刷新" /></p>
        <dx:ASPxGridView ID="gridView" runat="server">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="name" Caption="名称" />
                <dx:GridViewDataComboBoxColumn FieldName="kind" Caption="类别" />
                <dx:GridViewDataTextColumn FieldName="price" Caption="单价" />
                <dx:GridViewDataTextColumn FieldName="qty" Caption="数量" />
            </Columns>
        </dx:ASPxGridView>
        <p><a href="main.aspx">返回主页</a></p>
    </form>
</body>
</html>
