<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.Link" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaLinkMan.aspx"><asp:Repeater ID="ContList" runat="server"><ItemTemplate><input type="checkbox" name="TopicID" value="<%# Eval("id") %>" /> <a href="belreviaLinkEdit.aspx?id=<%# Eval("id") %>"><%# Server.HtmlEncode((string)Eval("name")) %></a> <%# Server.HtmlEncode((string)Eval("url")) %><br /></ItemTemplate></asp:Repeater>
<input type="submit" value="删除所选" /></form>
<p><% for (int i = 1; i <= PageNum; i++) { %><a href="belreviaLinkMan.aspx?page=<%= i %>"><%= i %></a> <% } %></p>
</body></html>
