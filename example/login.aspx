<%@ Page Language="C#" Inherits="Example.LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>登录</title></head>
<body>
    <form id="form1" runat="server">
        <h1>登录</h1>
        <p>用户名 <asp:TextBox ID="UserName" runat="server" /></p>
        <p>密码 <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="SignInButton" runat="server" Text="登录" OnClick="SignInButton_Click" /></p>
        <p><asp:Label ID="Message" runat="server" /></p>
    </form>
</body>
</html>
