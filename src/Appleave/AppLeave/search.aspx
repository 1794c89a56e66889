<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.Search" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3 id="pnl_leave" runat="server">请假单查询 (<a href="search.aspx?t=o">加班单</a>)</h3>
    <h3 id="pnl_overtime" runat="server">加班单查询 (<a href="search.aspx">请假单</a>)</h3>
    <p>
        ID <asp:TextBox ID="txt_id" runat="server" Columns="6" />
        姓名/工号 <asp:TextBox ID="username" runat="server" Columns="12" />
        从 <input type="text" id="txt_startdate" runat="server" size="10" placeholder="yyyy-MM-dd" />
        到 <input type="text" id="txt_enddate" runat="server" size="10" placeholder="yyyy-MM-dd" />
    </p>
    <p>状态 <asp:CheckBoxList ID="cbl_status" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" />
        <asp:Button ID="Button3" runat="server" Text="查询" OnClick="Button3_Click" /></p>
    <asp:Panel ID="pnl_leavelist" runat="server">
        <asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
            <LayoutTemplate>
                <table border="1" cellpadding="4" style="border-collapse:collapse">
                    <tr><th>ID</th><th>部门</th><th>工号</th><th>登录名</th><th>开始</th><th>结束</th><th>时长(小时)</th><th>状态</th><th>审批</th><th>申请时间</th></tr>
                    <tr id="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Eval("id") %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("department")) %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("staffcode")) %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("username")) %></td>
                    <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                    <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                    <td><%# Convert.ToDouble(Eval("totalhour")) / 60 %></td>
                    <td><%# AppformStatus.GetProcess(Eval("process").ToString()) %></td>
                    <td><%# AppformStatus.GetAudit(Eval("auditstatus").ToString()) %></td>
                    <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                </tr>
            </ItemTemplate>
            <EmptyDataTemplate><p>没有记录。</p></EmptyDataTemplate>
        </asp:ListView>
        <asp:DataPager ID="Pager" runat="server" PagedControlID="lv_lists" PageSize="20">
            <Fields><asp:NextPreviousPagerField ShowFirstPageButton="true" ShowLastPageButton="true" FirstPageText="首页" PreviousPageText="上一页" NextPageText="下一页" LastPageText="末页" /></Fields>
        </asp:DataPager>
    </asp:Panel>
    <asp:Panel ID="pnl_overtimelist" runat="server">
        <asp:ListView ID="lv_overtime" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
            <LayoutTemplate>
                <table border="1" cellpadding="4" style="border-collapse:collapse">
                    <tr><th>ID</th><th>部门</th><th>工号</th><th>登录名</th><th>开始</th><th>结束</th><th>时长(小时)</th><th>状态</th><th>审批</th><th>申请时间</th></tr>
                    <tr id="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Eval("id") %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("department")) %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("staffcode")) %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("username")) %></td>
                    <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                    <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                    <td><%# Convert.ToDouble(Eval("totalhour")) / 60 %></td>
                    <td><%# AppformStatus.GetProcess(Eval("process").ToString()) %></td>
                    <td><%# AppformStatus.GetAudit(Eval("auditstatus").ToString()) %></td>
                    <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                </tr>
            </ItemTemplate>
            <EmptyDataTemplate><p>没有记录。</p></EmptyDataTemplate>
        </asp:ListView>
        <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_overtime" PageSize="20">
            <Fields><asp:NextPreviousPagerField ShowFirstPageButton="true" ShowLastPageButton="true" FirstPageText="首页" PreviousPageText="上一页" NextPageText="下一页" LastPageText="末页" /></Fields>
        </asp:DataPager>
    </asp:Panel>
</asp:Content>
