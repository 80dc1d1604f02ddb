<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.Login" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title><%= SysName %> 管理登录</title></head><body>
<form method="post" action="belreviaLogin.aspx">用户名 <input name="u_name" /><br />密码 <input type="password" name="u_pwd" /><br />
验证码 <input name="r_code" size="6" /> <img src="RndCode.aspx?n=4&amp;w=44&amp;ftcolor=Black&amp;bgcolor=White&amp;drcolor=Silver&amp;s=L" /><br />
<input type="submit" value="登录" /></form>
</body></html>
