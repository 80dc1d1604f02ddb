<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.CacheMan" %>
<!-- #include file="admin.inc" -->
<%= Caches %>
</body></html>
