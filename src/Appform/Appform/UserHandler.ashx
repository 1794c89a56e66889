<%@ WebHandler Language="C#" Class="Appform.Appform.UserHandler" %>
