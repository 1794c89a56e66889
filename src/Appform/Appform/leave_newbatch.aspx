<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.leave_newbatch" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hf_guid" runat="server" />
    <asp:HiddenField ID="hf_appstaffcode" runat="server" />
    <asp:HiddenField ID="hf_appuid" runat="server" />
    <asp:HiddenField ID="hf_list" runat="server" />
    <h3>批量请假</h3>
    <p>上传 .xlsx 文件，第一行为列名：员工号、姓名（填登录名）、请假开始时间、请假结束时间、请假共计小时、请假原因、请假类别（请假类别填写假种名称，如 年休假）。</p>
    <p>审批人：<asp:DropDownList ID="rbl_audit" runat="server" /></p>
    <p>Excel 文件：<asp:FileUpload ID="fudExcel" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传并检查" OnClick="btnUpload_Click" /></p>
    <p>申请人：<asp:Label ID="txt_uname" runat="server" />　邮箱：<asp:Label ID="txt_email" runat="server" /></p>
    <asp:GridView ID="gv_overtimelist" runat="server" AutoGenerateColumns="false" DataKeyNames="id" CellPadding="4"
        OnRowCommand="gv_applist_RowCommand" OnRowDataBound="gv_overtimelist_RowDataBound" EmptyDataText="没有导入的记录">
        <Columns>
            <asp:TemplateField HeaderText="操作">
                <ItemTemplate><asp:LinkButton ID="lb_del" runat="server" CommandName="del" CommandArgument='<%# Eval("id") %>' Text="删除" /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="deptname" HeaderText="部门" />
            <asp:BoundField DataField="DisplayName" HeaderText="姓名" />
            <asp:BoundField DataField="username" HeaderText="登录名" />
            <asp:BoundField DataField="StaffCode" HeaderText="员工号" />
            <asp:BoundField DataField="begintime" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="endtime" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="totalhour" HeaderText="小时" DataFormatString="{0:0.##}" />
            <asp:BoundField DataField="leavetype" HeaderText="请假类别" />
            <asp:BoundField DataField="reason" HeaderText="原因" />
            <asp:TemplateField HeaderText="审批人">
                <ItemTemplate><asp:Label ID="lbl_audit" runat="server" /><asp:HiddenField ID="hf_uid" runat="server" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="检查">
                <ItemTemplate>
                    <asp:Label ID="lbl_isok" runat="server" ForeColor="Red" /><asp:HiddenField ID="hf_isok" runat="server" Value="1" />
                    <asp:Label ID="lbl_leavetype" runat="server" /><asp:HiddenField ID="hf_leavetype" runat="server" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <p><asp:Button ID="Button2" runat="server" Text="全部提交" OnClick="Button1_Click" OnClientClick="return confirm('确定提交全部请假吗？');" /></p>
</asp:Content>
