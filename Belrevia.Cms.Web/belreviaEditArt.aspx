<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.EditArt" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaEditArt.aspx?id=<%= id %>">标题 <input name="sTitle" value="<%= sTopic %>" /><br />
分类 <select name="sCla"><%= claname %><asp:Repeater ID="sList" runat="server"><ItemTemplate><asp:Label ID="sName" runat="server" /></ItemTemplate></asp:Repeater></select><br />
作者 <input name="sAuthor" value="<%= sAuthor %>" /> 时间 <input name="sTime" value="<%= sTime %>" /> 推荐 <%= csID %><br />
<Edit:Editor ID="s" runat="server" /><br /><input type="submit" value="修改" /></form>
</body></html>
