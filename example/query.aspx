<%@ Page Language="C#" Inherits="Example.QueryPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>商品查询</title></head>
<body>
    <form id="form1" runat="server">
        <h1>商品查询</h1>
        <p>类别 <dx:ASPxComboBox ID="KindBox" runat="server" /> 状态 <dx:ASPxComboBox ID="ActiveBox" runat="server" />
           <dx:ASPxButton ID="ReQueryButton" runat="server" Text="重新查询" OnClick="ReQueryButton_Click" />
           <dx:ASPxButton ID="AlertButton" runat="server" Text="提示" OnClick="AlertButton_Click" />
           <dx:ASPxButton ID="AlertToUrlButton" runat="server" Text="回主页" OnClick="AlertToUrlButton_Click" /></p>
        <dx:ASPxGridView ID="gridView" runat="server" KeyFieldName="id">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="id" Caption="编号" />
                <dx:GridViewDataTextColumn FieldName="name" Caption="名称" />
                <dx:GridViewDataComboBoxColumn FieldName="kind" Caption="类别" />
                <dx:GridViewDataTextColumn FieldName="price" Caption="单价" />
                <dx:GridViewDataTextColumn FieldName="qty" Caption="数量" />
                <dx:GridViewDataComboBoxColumn FieldName="active" Caption="状态" />
                <dx:GridViewDataTextColumn FieldName="remark" Caption="备注" />
            </Columns>
        </dx:ASPxGridView>
        <dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="gridView" />
        <p>组合框列：<dx:ASPxLabel ID="ComboColumns" runat="server" /></p>
        <p>导出：<a href="?export=xls">xls</a> <a href="?export=rtf">rtf</a> <a href="?export=pdf">pdf</a>
           | <a href="?export=global-xls">xls</a> <a href="?export=global-rtf">rtf</a> <a href="?export=global-pdf">pdf</a>
           | <a href="?export=ds-xls">数据集</a> <a href="?export=ds-xml">XML</a>
           | <a href="?export=page-1">页面</a> <a href="?export=page-2">XML</a></p>
        <p><a href="main.aspx">返回主页</a></p>
    </form>
</body>
</html>
