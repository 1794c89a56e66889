<%@ Page Language="C#" MasterPageFile="Admin.Master" AutoEventWireup="true" Inherits="Dotnet.Admin.About_Intro" Title="系统管理" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>用户、角色、部门和系统设置的管理。请从上面的菜单选择。</p>
</asp:Content>
