<%@ Page Language="C#" Inherits="Example.ErrorPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>错误</title></head>
<body>
    <h1>错误</h1>
    <p id="errorDetail"><%= Server.HtmlEncode(Convert.ToString(Session["errorDetail"])) %></p>
    <p><a href="main.aspx">返回主页</a></p>
</body>
</html>
