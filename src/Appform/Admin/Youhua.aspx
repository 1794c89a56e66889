<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Youhua" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>数据优化</h3>
    <p>每天自动清理时保留 <asp:TextBox ID="txt_year" runat="server" Columns="3" /> 年的审批记录
        <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" /></p>
    <table class="list">
        <tr><th>审批记录</th><td><asp:Label ID="lbl_logs" runat="server" /> 条</td>
            <td>删除 <asp:TextBox ID="txt_month" runat="server" Columns="3" Text="12" /> 个月以前的审批记录（大于 6 个月），并清空导入的临时数据
                <asp:Button ID="btn_clearlog" runat="server" Text="清理" OnClick="btn_clearlog_Click" OnClientClick="return confirm('确定清理？');" /></td></tr>
        <tr><th>请假单</th><td><asp:Label ID="lbl_leave" runat="server" /> 条</td>
            <td>删除 <asp:TextBox ID="txt_month1" runat="server" Columns="3" Text="24" /> 个月以前的请假单（大于 12 个月；有效的调休单保留）
                <asp:Button ID="Button1" runat="server" Text="清理" OnClick="btn_clearleave_Click" OnClientClick="return confirm('确定清理？');" /></td></tr>
        <tr><th>加班单</th><td><asp:Label ID="lbl_ot" runat="server" /> 条</td>
            <td>删除 <asp:TextBox ID="txt_month2" runat="server" Columns="3" Text="24" /> 个月以前的加班单（大于 12 个月；有效的调休加班保留）
                <asp:Button ID="Button2" runat="server" Text="清理" OnClick="btn_clearovertime_Click" OnClientClick="return confirm('确定清理？');" /></td></tr>
    </table>
    <p><a href="ajax/DelCache.aspx" target="_blank">立即清理临时文件和过期的审批记录</a></p>
</asp:Content>
