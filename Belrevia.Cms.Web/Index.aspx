<%@ Page Language="C#" Inherits="Belrevia.Cms.Web.BelreviaPage" %>
