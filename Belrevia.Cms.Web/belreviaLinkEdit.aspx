<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.LinkEdit" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaLinkEdit.aspx?id=<%= id %>">名称 <input name="sName" value="<%= lName %>" /><br />地址 <input name="sAddress" value="<%= lAddress %>" /><br />图片 <input name="sPicUrl" value="<%= lPicUrl %>" /><br /><input type="submit" value="修改" /></form>
</body></html>
