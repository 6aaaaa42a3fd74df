<%@ Page Language="C#" Inherits="Example.LogPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>操作日志</title></head>
<body>
    <h1>操作日志</h1>
    <form id="form1" runat="server"><asp:GridView ID="Rows" runat="server" /></form>
    <p><a href="main.aspx">返回主页</a></p>
</body>
</html>
