<%@ Control Language="C#" Inherits="Belrevia.Cms.Web.UserSearch" %>
<!-- #include file="../Search.inc" -->
