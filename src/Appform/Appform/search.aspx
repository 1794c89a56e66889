<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Search" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        // Administrators: delete, pass or deny the ticked forms through ajax/ajax_del.aspx, then search again.
        function bulk(t) {
            var boxes = document.getElementsByName('cb_id'), ids = [];
            for (var i = 0; i < boxes.length; i++) { if (boxes[i].checked) { ids.push(boxes[i].value); } }
            if (ids.length == 0 || !confirm('确定？')) { return false; }
            document.getElementById('<%= hf_ids.ClientID %>').value = ids.join(',');
            var x = new XMLHttpRequest();
            x.open('GET', 'ajax/ajax_del.aspx?types=<%= rbl_type.SelectedIndex == 1 ? "overtime" : "leave" %>&t=' + t + '&ids=' + encodeURIComponent(ids.join(',')), false);
            x.send();
            document.getElementById('<%= Button3.ClientID %>').click();
            return false;
        }
    </script>
    <asp:HiddenField ID="hf_ids" runat="server" />
    <table>
        <tr><th>类型</th><td><asp:RadioButtonList ID="rbl_type" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="postback_Click" /></td></tr>
        <tr id="tr_type" runat="server"><th>请假类型</th><td><asp:CheckBoxList ID="rb_leavetype" runat="server" RepeatDirection="Horizontal" RepeatColumns="6" /></td></tr>
        <tr><th>审批状态</th><td><asp:RadioButtonList ID="rbl_status" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><th>单据状态</th><td><asp:RadioButtonList ID="rbl_status2" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><th>时间</th><td>
            <asp:RadioButtonList ID="rbl_timetype" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" />
            <input type="text" id="txt_startdate" runat="server" size="10" /> -
            <input type="text" id="txt_enddate" runat="server" size="10" />
            <asp:Button ID="btn_prev" runat="server" Text="上一天" OnClick="btn_prev_Click" />
            <asp:Button ID="btn_today" runat="server" Text="今天" OnClick="btn_today_Click" />
            <asp:Button ID="btn_next" runat="server" Text="下一天" OnClick="btn_next_Click" />
        </td></tr>
        <tr><th>部门</th><td><asp:DropDownList ID="ddl_dept" runat="server" /></td></tr>
        <tr><th>关键字</th><td><asp:TextBox ID="txt_key" runat="server" />
            <asp:Button ID="Button3" runat="server" Text="搜索" OnClick="postback_Click" />
            <asp:LinkButton ID="ept" runat="server" Text="导出Excel" OnClick="ept_Click" />
        </td></tr>
    </table>
    <asp:Panel ID="pnl_leave" runat="server"><h3>请假单</h3></asp:Panel>
    <asp:Panel ID="pnl_overtime" runat="server" Visible="false"><h3>加班单</h3></asp:Panel>
    <asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
        <LayoutTemplate>
            <table border="1" cellspacing="0" cellpadding="3">
                <tr><th></th><th>ID</th><th>部门</th><th>姓名</th><th>员工号</th><th>申请时间</th><th>状态</th><th>审批</th><th>开始</th><th>结束</th><th>小时</th><th>类型</th><th>支付</th><th>事由</th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><input type="checkbox" name="cb_id" value="<%# Eval("ID") %>" /></td>
                <td><%# Eval("ID") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Department").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Username").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Staffcode").ToString()) %></td>
                <td><%# Eval("Createdate") %></td>
                <td><%# AppformStatus.GetProcess(Eval("Process").ToString()) %></td>
                <td><%# AppformStatus.GetAudit(Eval("Auditstatus").ToString()) %><%# Exceed(Eval("Process").ToString(), Eval("Auditstatus").ToString(), Eval("Createdate").ToString()) %></td>
                <td><%# Eval("Fromdate") %></td>
                <td><%# Eval("Todate") %></td>
                <td><%# Eval("Totalhour") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Types").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Paytype").ToString()) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("Reason").ToString()) %></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有找到记录。</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="30">
        <Fields><asp:NumericPagerField /></Fields>
    </asp:DataPager>
    <p>管理员：<a href="#" onclick="return bulk('pass')">同意所选</a> <a href="#" onclick="return bulk('deny')">拒绝所选</a> <a href="#" onclick="return bulk('del')">删除所选</a></p>
</asp:Content>
