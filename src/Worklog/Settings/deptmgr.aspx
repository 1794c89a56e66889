<%@ Page Language="C#" MasterPageFile="~/Dotnet/Admin/Admin.Master" AutoEventWireup="true" Inherits="Worklog.Settings.Deptmgr" Title="部门" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="back" runat="server" />
    <asp:TreeView ID="TreeView1" runat="server" ShowLines="true" />
</asp:Content>
