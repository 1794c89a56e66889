<%@ WebHandler Language="C#" Class="Appform.m.ajx.del" %>
