<%@ Control Language="C#" Inherits="Belrevia.Cms.Web.UserIndex" %>
<!-- #include file="../Index.inc" -->
