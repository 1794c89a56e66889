<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.AppformList" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>申请列表</h3>
    <p>工号或用户名：<asp:TextBox ID="txt_search" runat="server" Columns="12" />
        开始：<asp:TextBox ID="txt_start" runat="server" Columns="10" /> 结束：<asp:TextBox ID="txt_end" runat="server" Columns="10" />
        <asp:Button ID="Button1" runat="server" Text="查询" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="30"
        CssClass="list" EmptyDataText="没有记录">
        <Columns>
            <asp:BoundField DataField="id" HeaderText="ID" />
            <asp:BoundField DataField="apptype" HeaderText="类别" />
            <asp:BoundField DataField="staffcode" HeaderText="工号" />
            <asp:BoundField DataField="username" HeaderText="用户名" />
            <asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="department" HeaderText="部门" />
            <asp:BoundField DataField="types" HeaderText="类型" />
            <asp:BoundField DataField="starts" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="ends" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="totalhour" HeaderText="分钟" />
            <asp:BoundField DataField="process" HeaderText="进程" />
            <asp:BoundField DataField="auditstatus" HeaderText="审批" />
            <asp:BoundField DataField="createdate" HeaderText="提交时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" />
</asp:Content>
