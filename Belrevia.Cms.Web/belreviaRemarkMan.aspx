<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.RemarkMan" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaRemarkMan.aspx"><asp:Repeater ID="ContList" runat="server"><ItemTemplate><input type="checkbox" name="TopicID" value="<%# Eval("id") %>" /> <a href="TopicRead.aspx?id=<%# Eval("artid") %>"><%# Eval("artid") %></a> <%# Server.HtmlEncode((string)Eval("nickname")) %>：<%# Server.HtmlEncode((string)Eval("body")) %> <%# Eval("addtime") %> <%# Eval("ip") %><br /></ItemTemplate></asp:Repeater>
<input type="submit" value="删除所选" /></form>
<p><% for (int i = 1; i <= PageNum; i++) { %><a href="belreviaRemarkMan.aspx?page=<%= i %>"><%= i %></a> <% } %></p>
</body></html>
