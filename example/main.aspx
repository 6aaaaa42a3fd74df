<%@ Page Language="C#" Inherits="Example.MainPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>主页</title></head>
<body>
    <h1><%= Server.HtmlEncode(Frame.Global.GlobalRunParms.SystemName) %></h1>
    <p>当前用户：<span id="user"><%= Server.HtmlEncode(Frame.BaseModel.FUser.Current.Name) %></span>（<%= Server.HtmlEncode(Frame.BaseModel.FUser.Current.UserTypeName) %>）
       <a href="login.aspx?signout=1">注销</a></p>
    <ul>
        <li><a href="sysinfo.aspx">系统设置</a></li>
        <li><a href="log.aspx">操作日志</a></li>
        <li><a href="query.aspx">商品查询</a></li>
        <li><a href="input.aspx">商品录入</a></li>
        <li><a href="kinds.aspx">商品类别</a></li>
        <li><a href="suppliers.aspx">供应商</a></li>
        <li><a href="supplier_base.aspx">供应商基础信息</a></li>
        <li><a href="users.aspx">用户</a></li>
    </ul>
</body>
</html>
