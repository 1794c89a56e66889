<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Common.Pop_Users" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择用户</title>
    <script>
        function pick(uid, name) {
            if (window.opener && window.opener.SelectUser) { window.opener.SelectUser(uid, name); window.close(); }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" /></p>
        <asp:Repeater ID="rpt_user" runat="server">
            <HeaderTemplate><table border="1" cellpadding="4" style="border-collapse:collapse"><tr><th>登录名</th><th>姓名</th><th>拼音</th><th>员工号</th><th>部门</th><th>电话</th><th>邮件</th></tr></HeaderTemplate>
            <ItemTemplate><tr>
                <td><a href="#" onclick='pick(<%# Eval("uid") %>, this.getAttribute("data-name")); return false;' data-name='<%# HttpUtility.HtmlAttributeEncode(Eval("displayname").ToString()) %>'><%# HttpUtility.HtmlEncode(Eval("username")) %></a></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("pinyin")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("StaffCode")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Department")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Tel")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("email")) %></td>
            </tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
