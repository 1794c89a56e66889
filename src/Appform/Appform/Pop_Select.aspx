<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Pop2" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>选择人员</h3>
    <p>
        <asp:TextBox ID="txtAD" runat="server" />
        <asp:Button ID="btn_search" runat="server" Text="搜索" OnClick="Search_Click" />
    </p>
    <dnt:xMover ID="BhMover1" runat="server" />
    <p><asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" /></p>
</asp:Content>
