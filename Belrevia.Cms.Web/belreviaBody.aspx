<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.Body" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaBody.aspx"><asp:Repeater ID="ContList" runat="server"><ItemTemplate><input type="checkbox" name="TopicID" value="<%# Eval("id") %>" /> <a href="belreviaEditArt.aspx?id=<%# Eval("id") %>"><%# Server.HtmlEncode((string)Eval("topic")) %></a> <%# Server.HtmlEncode((string)Eval("author")) %> <%# Eval("addtime") %> <%# Eval("viewnum") %><br /></ItemTemplate></asp:Repeater>
<input type="submit" value="删除所选" /></form>
<p><% for (int i = 1; i <= PageNum; i++) { %><a href="belreviaBody.aspx?page=<%= i %>"><%= i %></a> <% } %></p>
</body></html>
