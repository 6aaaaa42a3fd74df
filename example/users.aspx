<%@ Page Language="C#" Inherits="Example.UsersPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>用户</title></head>
<body>
    <h1>用户</h1>
    <form id="form1" runat="server"><asp:GridView ID="Rows" runat="server" /></form>
    <p><a href="main.aspx">返回主页</a></p>
</body>
</html>
