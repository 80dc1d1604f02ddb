<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.Category" %>
<!-- #include file="admin.inc" -->
<asp:Repeater ID="rColumn" runat="server"><ItemTemplate><b><%# Eval("item") %></b> <a href="belreviaCategoryEdit.aspx?sType=nT&amp;id=<%# Eval("id") %>">改名</a> <a href="belreviaCategory.aspx?sType=nDel&amp;id=<%# Eval("id") %>">删除</a><br />
<asp:Repeater ID="rClass" runat="server"><ItemTemplate>&nbsp;- <%# Eval("item") %> <a href="belreviaCategoryEdit.aspx?sType=sT&amp;id=<%# Eval("id") %>">改名</a> <a href="belreviaCategory.aspx?sType=sDel&amp;id=<%# Eval("id") %>">删除</a><br /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</body></html>
