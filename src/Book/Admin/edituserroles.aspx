<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" Inherits="Book.Admin.Editroles" Title="角色管理" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>角色管理</h3>
    <asp:GridView ID="RoleList" runat="server" AutoGenerateColumns="false" DataKeyNames="roleid" CellPadding="4"
        OnRowEditing="RoleList_EditCommand" OnRowDataBound="RoleList_RowDataBound" OnRowUpdating="RoleList_RowUpdating"
        OnRowDeleting="RoleList_RowDeleting" OnRowCancelingEdit="RoleList_RowCancelingEdit">
        <Columns>
            <asp:BoundField DataField="roleid" HeaderText="ID" ReadOnly="true" />
            <asp:BoundField DataField="rolename" HeaderText="角色名" />
            <asp:BoundField DataField="issystem" HeaderText="系统角色" ReadOnly="true" />
            <asp:CommandField ShowEditButton="true" EditText="改名" UpdateText="保存" CancelText="取消" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <asp:Panel ID="pnlAddRole" runat="server">
        <p>新角色：<asp:TextBox ID="txtNewRole" runat="server" />
            <asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" /></p>
    </asp:Panel>
</asp:Content>
