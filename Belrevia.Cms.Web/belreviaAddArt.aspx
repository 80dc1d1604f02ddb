<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.AddArt" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaAddArt.aspx">标题 <input name="sTitle" /><br />
分类 <select name="sCla"><asp:Repeater ID="sList" runat="server"><ItemTemplate><option value="<%# Eval("id") %>"><%# Eval("item") %></option></ItemTemplate></asp:Repeater></select><br />
作者 <input name="sAuthor" /> 时间 <input name="sTime" /> 推荐 <input type="checkbox" name="isClassic" /><br />
<Edit:Editor ID="s" runat="server" /><br /><input type="submit" value="发布" /></form>
</body></html>
