<%@ WebHandler Language="C#" Class="Appform.Appform.CalOvertimeType" %>
