<%@ Control Language="C#" Inherits="Belrevia.Cms.Web.UserShow" %>
<!-- #include file="../TopicRead.inc" -->
