<%@ Control Language="C#" Inherits="Belrevia.Cms.Web.UserList" %>
<!-- #include file="../TopicList.inc" -->
