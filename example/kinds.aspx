<%@ Page Language="C#" Inherits="Example.KindsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>商品类别</title></head>
<body>
    <form id="form1" runat="server">
        <h1>商品类别</h1>
        <dx:ASPxGridView ID="gridView" runat="server">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="name" Caption="名称" />
            </Columns>
        </dx:ASPxGridView>
        <p><a href="main.aspx">返回主页</a></p>
    </form>
</body>
</html>
