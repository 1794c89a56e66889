<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.LeaveDataProcess" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h3>年假数据核对</h3>
    <p>上传 Excel（.xls 或 .xlsx），工作表“请假模板”，第一行为列名：deptname、groupname、username、staffcode、sex、totalhour、note。按工号与库中数据比较。</p>
    <p><asp:FileUpload ID="fudExcel" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传比较" OnClick="btnUpload_Click" /></p>
    <asp:GridView ID="gv_leavedata" runat="server" AutoGenerateColumns="false" DataKeyNames="id"
        OnRowDeleting="gv_leavedata_RowDeleting" OnRowEditing="gv_leavedata_RowEditing" OnSelectedIndexChanged="gv_leavedata_SelectedIndexChanged"
        OnRowUpdating="gv_leavedata_RowUpdating" OnRowCancelingEdit="gv_leavedata_RowCancelingEdit" CellPadding="4">
        <Columns>
            <asp:TemplateField HeaderText="状态">
                <ItemTemplate><img src='<%# GetStatusPhotoURL(Eval("status")) %>' alt="" /> <%# HttpUtility.HtmlEncode(Eval("status")) %></ItemTemplate>
                <EditItemTemplate><%# HttpUtility.HtmlEncode(Eval("status")) %></EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="deptname" HeaderText="部门" ReadOnly="true" />
            <asp:BoundField DataField="groupname" HeaderText="组" ReadOnly="true" />
            <asp:BoundField DataField="username" HeaderText="姓名" ReadOnly="true" />
            <asp:BoundField DataField="staffcode" HeaderText="工号" ReadOnly="true" />
            <asp:BoundField DataField="sex" HeaderText="性别" ReadOnly="true" />
            <asp:TemplateField HeaderText="年假小时">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("totalhour")) %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="totalhour" runat="server" Text='<%# Eval("totalhour") %>' Columns="6" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="newtotalhour" HeaderText="新年假小时" ReadOnly="true" />
            <asp:TemplateField HeaderText="备注">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("note")) %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="note" runat="server" Text='<%# Eval("note") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="newnote" HeaderText="新备注" ReadOnly="true" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lb_select" runat="server" CommandName="Select" Text="更新为新值" Visible='<%# Eval("status").ToString() == "有更新" %>' />
                    <asp:LinkButton ID="lb_edit" runat="server" CommandName="Edit" Text="编辑" Visible='<%# Eval("id").ToString() != "" %>' />
                    <asp:LinkButton ID="lb_delete" runat="server" CommandName="Delete" Text="删除" Visible='<%# Eval("id").ToString() != "" %>' OnClientClick="return confirm('删除该记录？');" />
                </ItemTemplate>
                <EditItemTemplate>
                    <asp:LinkButton ID="lb_update" runat="server" CommandName="Update" Text="保存" />
                    <asp:LinkButton ID="lb_cancel" runat="server" CommandName="Cancel" Text="取消" />
                </EditItemTemplate>
            </asp:TemplateField>
        </Columns>
        <EmptyDataTemplate>没有数据。</EmptyDataTemplate>
    </asp:GridView>
</asp:Content>
