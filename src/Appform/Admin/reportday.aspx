<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" EnableEventValidation="false" Inherits="Appform.Admin.Report_Day" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>每日请假</h3>
    <p>从 <asp:TextBox ID="txt_startdate" runat="server" Columns="10" /> 到 <asp:TextBox ID="txt_todate" runat="server" Columns="10" />
        部门：<asp:DropDownList ID="ddl_dept" runat="server" AppendDataBoundItems="true"><asp:ListItem Value="" Text="全部" /></asp:DropDownList>
        姓名：<asp:TextBox ID="txt_username" runat="server" Columns="10" />
        <asp:Button ID="btn_search" runat="server" Text="查询" CommandArgument="search" OnClick="Button1_Click" />
        <asp:Button ID="btn_export" runat="server" Text="导出" OnClick="Export_Click" /></p>
    <p><asp:Button ID="btn_today" runat="server" Text="今天" CommandArgument="today" OnClick="Button1_Click" />
        <asp:Button ID="btn_yestoday" runat="server" Text="昨天" CommandArgument="yestoday" OnClick="Button1_Click" />
        <asp:Button ID="btn_prev" runat="server" Text="前一天" CommandArgument="prev" OnClick="Button1_Click" />
        <asp:Button ID="btn_next" runat="server" Text="后一天" CommandArgument="next" OnClick="Button1_Click" />
        <asp:Button ID="btn_thisweek" runat="server" Text="本周" CommandArgument="thisweek" OnClick="Button1_Click" />
        <asp:Button ID="btn_thismonth" runat="server" Text="本月" CommandArgument="thismonth" OnClick="Button1_Click" />
        <asp:Button ID="btn_lastest7" runat="server" Text="最近7天" CommandArgument="lastest7" OnClick="Button1_Click" />
        <asp:Button ID="btn_lastest30" runat="server" Text="最近30天" CommandArgument="lastest30" OnClick="Button1_Click" /></p>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" CssClass="list" EmptyDataText="没有请假">
        <Columns>
            <asp:BoundField DataField="staffcode" HeaderText="工号" />
            <asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="department" HeaderText="部门" />
            <asp:BoundField DataField="leavetype" HeaderText="假别" />
            <asp:BoundField DataField="fromdate" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="todate" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="totalhour" HeaderText="分钟" />
        </Columns>
    </asp:GridView>
</asp:Content>
