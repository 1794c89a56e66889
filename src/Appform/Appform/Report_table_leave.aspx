<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Report_table_leave" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>请假汇总（小时）</h3>
    <p>
        部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" />
        姓名：<asp:TextBox ID="txt_displayname" runat="server" Columns="10" />
        日期：<asp:TextBox ID="txt_start" runat="server" Columns="10" /> - <asp:TextBox ID="txt_end" runat="server" Columns="10" />
        <asp:Button ID="btn_search" runat="server" Text="查询" OnClick="btn_search_Click" />
        <asp:Button ID="btn_export" runat="server" Text="导出Excel" OnClick="btn_export_Click" />
    </p>
    <asp:GridView ID="gv_leave_type" runat="server" AutoGenerateColumns="true" CellPadding="3" EmptyDataText="没有数据" />
</asp:Content>
