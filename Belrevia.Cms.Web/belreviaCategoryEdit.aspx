<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.CategoryEdit" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaCategoryEdit.aspx?sType=<%= Server.UrlEncode(tType) %>&amp;id=<%= id %>">名称 <input name="sName" value="<%= Cat %>" /> <input type="submit" value="修改" /></form>
</body></html>
