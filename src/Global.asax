<%@ Application Inherits="Worklog.Global" Language="C#" %>
