<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.LinkAdd" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaLinkAdd.aspx">名称 <input name="sName" /><br />地址 <input name="sAddress" /><br />图片 <input name="sPicUrl" /><br /><input type="submit" value="添加" /></form>
</body></html>
