<%@ WebHandler Language="C#" Class="Appform.Appform.CalLeaveTime" %>
