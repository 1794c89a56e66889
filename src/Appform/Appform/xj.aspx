<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.xj" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>销假</title></head>
<body>
    <form id="form1" runat="server">
        <h3>销假</h3>
        <p>请假单编号：<%= HttpUtility.HtmlEncode(Request.QueryString["id"]) %></p>
        <p>销假后该请假单标为已结束（已取消），原因后记下销假人和时间。</p>
        <asp:Button ID="Button1" runat="server" Text="销假" OnClick="Button1_Click" OnClientClick="return confirm('确定销假吗？');" />
    </form>
</body>
</html>
