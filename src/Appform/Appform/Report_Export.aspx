<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Report_Export" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>导出请假和加班明细</h3>
    <p>
        开始日期：<asp:TextBox ID="txt_start" runat="server" Columns="12" />
        结束日期：<asp:TextBox ID="txt_end" runat="server" Columns="12" />
    </p>
    <p>
        <asp:Button ID="btn_leave_export" runat="server" Text="导出请假" OnClick="btn_leave_export_Click" />
        <asp:Button ID="btn_overtime_export" runat="server" Text="导出加班" OnClick="btn_overtime_export_Click" />
    </p>
</asp:Content>
