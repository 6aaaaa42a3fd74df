<%@ Page Language="C#" Inherits="Example.SupplierViewPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>查看供应商</title></head>
<body>
    <form id="form1" runat="server">
        <h1>查看供应商</h1>
        <dx:ASPxRoundPanel ID="Detailpanel" runat="server">
            <p>名称 <dx:ASPxLabel ID="View_name" runat="server" /></p>
            <p>电话 <dx:ASPxLabel ID="View_phone" runat="server" /></p>
            <p>信用额度 <dx:ASPxLabel ID="View_credit" runat="server" /></p>
        </dx:ASPxRoundPanel>
        <p><a href="suppliers.aspx">返回</a></p>
    </form>
</body>
</html>
