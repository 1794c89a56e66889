<%@ WebHandler Language="C#" Class="Appform.Appform.Handler_IsOvertimeType" %>
