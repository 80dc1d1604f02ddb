<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.CategoryAdd" %>
<!-- #include file="admin.inc" -->
<form method="post" action="belreviaCategoryAdd.aspx?sType=<%= Server.UrlEncode(Request.QueryString["sType"]) %>">名称 <input name="sName" /><br />
所属栏目（添加分类时） <select name="sCla"><asp:Repeater ID="sList" runat="server"><ItemTemplate><option value="<%# Eval("id") %>"><%# Eval("item") %></option></ItemTemplate></asp:Repeater></select><br />
<input type="submit" value="添加" /></form>
</body></html>
