<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Report_chart" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>月度请假和加班（天）</h3>
    <p>
        年份：<asp:DropDownList ID="ddl_year" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_year_SelectedIndexChanged" />
        部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" />
    </p>
    <asp:Label ID="lbl_month" runat="server" />
</asp:Content>
