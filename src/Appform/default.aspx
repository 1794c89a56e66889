<%@ Page Language="C#" %>
<% Response.Redirect("Appform/Default.aspx"); %>
