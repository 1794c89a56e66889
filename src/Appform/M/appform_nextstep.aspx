<%@ Page Language="C#" %>
<%-- The mobile pages go on to the next step beside them: it is the forms' next-step page. --%>
<% Response.Redirect("../Appform/appform_nextstep.aspx" + Request.Url.Query); %>
