<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.UserInfo" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaUserInfo.aspx">新密码 <input type="password" name="sPwd" /> <input type="submit" value="修改" /></form>
</body></html>
