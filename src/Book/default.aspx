<%@ Page Language="C#" %>
<% Response.Redirect("../default.aspx"); %>
