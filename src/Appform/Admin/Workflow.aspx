<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Workflow" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        // The switch is saved at once: Workflow.aspx?t=auto&v=1 or 0.
        function setAuto(cb) {
            var x = new XMLHttpRequest();
            x.open('GET', 'Workflow.aspx?t=auto&v=' + (cb.checked ? '1' : '0'), true);
            x.onload = function () { if (x.status != 200) { alert('保存失败'); } };
            x.send();
        }
        // btn_del deletes the rules whose boxes are ticked: their ids go in the field hf_ids.
        function pickIds() {
            var boxes = document.getElementsByName('cb_wf'), ids = [];
            for (var i = 0; i < boxes.length; i++) { if (boxes[i].checked) { ids.push(boxes[i].value); } }
            document.getElementById('hf_ids').value = ids.join(',');
            return ids.length > 0 && confirm('删除所选的审批流程？');
        }
    </script>
    <h3>审批流程</h3>
    <p><label><input type="checkbox" id="cb_hr_auto_audit" runat="server" onclick="setAuto(this)" /> 转交人事时自动审批通过</label></p>
    <p>角色：
        <asp:Repeater ID="rpt_roles" runat="server">
            <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("rolename").ToString()) %> </ItemTemplate>
        </asp:Repeater>
    </p>
    <table>
        <tr><th>类型</th><td><asp:DropDownList ID="rbl_types" runat="server">
            <asp:ListItem Value="leave" Text="请假" />
            <asp:ListItem Value="overtime" Text="加班" />
        </asp:DropDownList></td></tr>
        <tr><th>天数</th><td><asp:TextBox ID="txt_low" runat="server" Columns="5" /> 至 <asp:TextBox ID="txt_high" runat="server" Columns="5" /></td></tr>
        <tr><th>流程</th><td><asp:TextBox ID="txt_workflow" runat="server" Columns="50" /> 角色用 - 连接，第一个是申请人的角色，如 staff-manager-hr manager</td></tr>
        <tr><th>说明</th><td><asp:TextBox ID="txt_description" runat="server" Columns="50" /></td></tr>
        <tr><th>强制</th><td><asp:DropDownList ID="cb_isforce" runat="server">
            <asp:ListItem Value="0" Text="否" />
            <asp:ListItem Value="1" Text="是：必须按流程中的角色审批" />
        </asp:DropDownList></td></tr>
    </table>
    <p><asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" /></p>
    <input type="hidden" id="hf_ids" name="hf_ids" />
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" AutoGenerateColumns="false" CssClass="list"
        OnRowDataBound="GridView1_RowDataBound" OnRowUpdating="GridView1_RowUpdating" EmptyDataText="还没有审批流程">
        <Columns>
            <asp:TemplateField><ItemTemplate><input type="checkbox" name="cb_wf" value="<%# Eval("id") %>" /></ItemTemplate></asp:TemplateField>
            <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="保存" CancelText="取消" />
            <asp:BoundField DataField="id" HeaderText="ID" ReadOnly="true" />
            <asp:BoundField DataField="types" HeaderText="类型" />
            <asp:BoundField DataField="low" HeaderText="最少天数" />
            <asp:BoundField DataField="high" HeaderText="最多天数" />
            <asp:BoundField DataField="description" HeaderText="说明" />
            <asp:BoundField DataField="workflow" HeaderText="流程" />
            <asp:BoundField DataField="orderrole" HeaderText="申请人角色" ReadOnly="true" />
            <asp:TemplateField HeaderText="强制">
                <ItemTemplate><%# Eval("isforce").ToString() == "1" ? "是" : "否" %></ItemTemplate>
                <EditItemTemplate><asp:CheckBox ID="isforce" runat="server" /></EditItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <p><asp:LinkButton ID="btn_del" runat="server" Text="删除所选" OnClick="btn_del_Click" OnClientClick="return pickIds();" /></p>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
        SelectCommand="select id, types, low, high, description, workflow, orderrole, isforce from appform_workflow order by types, orderrole, low"
        UpdateCommand="update appform_workflow set types=@types, low=@low, high=@high, description=@description, workflow=@workflow, orderrole=@orderrole, isforce=@isforce where id=@id">
        <UpdateParameters>
            <asp:Parameter Name="types" Type="String" />
            <asp:Parameter Name="low" Type="Decimal" />
            <asp:Parameter Name="high" Type="Decimal" />
            <asp:Parameter Name="description" Type="String" />
            <asp:Parameter Name="workflow" Type="String" />
            <asp:Parameter Name="orderrole" Type="String" />
            <asp:Parameter Name="isforce" Type="Int32" />
            <asp:Parameter Name="id" Type="Int32" />
        </UpdateParameters>
    </asp:SqlDataSource>
</asp:Content>
