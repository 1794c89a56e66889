<%@ Page Language="C#" %>
<% Response.Redirect("Appform/Appform/Default.aspx"); %>
