<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.AuditingList" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        // Both lists post their boxes as "theids": the other list's boxes are cleared before a batch button posts.
        function onlyList(keep) {
            var boxes = document.getElementsByName('theids'), n = 0;
            for (var i = 0; i < boxes.length; i++) {
                if (boxes[i].className != keep) { boxes[i].checked = false; } else if (boxes[i].checked) { n++; }
            }
            if (n == 0) { alert('请先选择表单'); }
            return n > 0;
        }
    </script>
    <p><a href="AuditResult.aspx">请假审批记录</a> | <a href="AuditResult.aspx?t=o">加班审批记录</a></p>
    <h3>待审批请假单</h3>
    <asp:ListView ID="lv_leave" runat="server">
        <LayoutTemplate>
            <table border="1" cellspacing="0" cellpadding="3">
                <tr><th></th><th>ID</th><th>部门</th><th>姓名</th><th>类型</th><th>开始</th><th>结束</th><th>小时</th><th>事由</th><th></th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><input type="checkbox" name="theids" class="leave" value="<%# Eval("id") %>" /></td>
                <td><%# Eval("id") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("department").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("apptext").ToString()) %></td>
                <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("totalhour", "{0:0.##}") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("reason").ToString()) %></td>
                <td><a href="Auditing.aspx?id=<%# Eval("id") %>">审批</a> <a href="Leave_Detail.aspx?id=<%# Eval("id") %>" target="_blank">查看</a></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有待审批的请假单。</p></EmptyDataTemplate>
    </asp:ListView>
    <p>
        <asp:Button ID="btn_leave_agreen" runat="server" Text="批量同意请假" CommandName="leave" OnClick="btn_agreen_Click" OnClientClick="return onlyList('leave');" />
        <asp:Button ID="btn_leave_disagreen" runat="server" Text="批量拒绝请假" CommandName="leave" OnClick="btn_disagreen_Click" OnClientClick="return onlyList('leave') ? confirm('拒绝所选的请假单？') : false;" />
    </p>
    <h3>待审批加班单</h3>
    <asp:ListView ID="lv_overtime" runat="server">
        <LayoutTemplate>
            <table border="1" cellspacing="0" cellpadding="3">
                <tr><th></th><th>ID</th><th>部门</th><th>姓名</th><th>类型/支付</th><th>开始</th><th>结束</th><th>小时</th><th>事由</th><th></th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><input type="checkbox" name="theids" class="overtime" value="<%# Eval("id") %>" /></td>
                <td><%# Eval("id") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("department").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("apptext").ToString()) %></td>
                <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("totalhour", "{0:0.##}") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("reason").ToString()) %></td>
                <td><a href="Auditing.aspx?t=o&amp;id=<%# Eval("id") %>">审批</a> <a href="overtime_detail.aspx?id=<%# Eval("id") %>" target="_blank">查看</a></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有待审批的加班单。</p></EmptyDataTemplate>
    </asp:ListView>
    <p>
        <asp:Button ID="btn_overtime_agreen" runat="server" Text="批量同意加班" CommandName="overtime" OnClick="btn_agreen_Click" OnClientClick="return onlyList('overtime');" />
        <asp:Button ID="btn_overtime_disagreen" runat="server" Text="批量拒绝加班" CommandName="overtime" OnClick="btn_disagreen_Click" OnClientClick="return onlyList('overtime') ? confirm('拒绝所选的加班单？') : false;" />
    </p>
</asp:Content>
