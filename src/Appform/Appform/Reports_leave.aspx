<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Reports_leave" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <style>
        .cal td { border: 1px solid #999; padding: 2px; text-align: center; }
        .cal .header { font-weight: bold; }
    </style>
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>
        <asp:DropDownList ID="ddl_year" runat="server" />年
        <asp:DropDownList ID="ddl_month" runat="server" />月
        部门：<asp:DropDownList ID="ddl_dept" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="查询" OnClick="btn_search_Click" />
    </p>
    <div class="cal"><table id="tbl_cal" runat="server" cellspacing="0"></table></div>
</asp:Content>
