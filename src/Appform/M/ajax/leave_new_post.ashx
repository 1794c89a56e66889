<%@ WebHandler Language="C#" Class="Appform.m.ajax.leave_new_post" %>
