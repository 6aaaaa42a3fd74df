<%@ Page Language="C#" Inherits="Example.SupplierEditPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>编辑供应商</title></head>
<body>
    <form id="form1" runat="server">
        <h1>编辑供应商</h1>
        <dx:ASPxRoundPanel ID="Detailpanel" runat="server">
            <p>名称 <dx:ASPxTextBox ID="Edit_name" runat="server" /></p>
            <p>电话 <dx:ASPxTextBox ID="Edit_phone" runat="server" /></p>
            <p>信用额度 <dx:ASPxTextBox ID="Edit_credit" runat="server" /></p>
            <p>首次合作 <dx:ASPxTextBox ID="Edit_since" runat="server" /></p>
        </dx:ASPxRoundPanel>
        <dx:ASPxButton ID="SubmitBtn" runat="server" Text="保存" />
        <p><a href="suppliers.aspx">返回</a></p>
    </form>
</body>
</html>
