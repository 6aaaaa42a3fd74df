<%@ Page Language="C#" Inherits="Example.SuppliersPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>供应商</title></head>
<body>
    <form id="form1" runat="server">
        <h1>供应商</h1>
        <dx:ASPxGridView ID="gridView" runat="server" />
        <p>详细：<asp:Repeater ID="Details" runat="server"><ItemTemplate><a href="suppliers.aspx?edit=<%# Eval("id") %>"><%# Server.HtmlEncode((string)Eval("name")) %></a>
            (<a href="supplier_key.aspx?KeyID=<%# Eval("id") %>">按编号</a> <a href="supplier_view.aspx?id=<%# Eval("id") %>">查看</a>) </ItemTemplate></asp:Repeater></p>
        <p><a href="supplier_new.aspx">新供应商</a> <a href="supplier_key.aspx">新供应商（按编号页）</a> <a href="supplier_base.aspx">基础信息</a> <a href="main.aspx">返回主页</a></p>
    </form>
</body>
</html>
