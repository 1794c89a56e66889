<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.Leave_Print" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>请假单打印</title>
</head>
<body>
    <form id="form1" runat="server">
        <p><a href="javascript:window.print()">打印</a></p>
        <table border="1" cellpadding="6" style="border-collapse:collapse;width:680px;margin-bottom:24px">
            <tr><td colspan="4"><b>请假单</b>　编号：<asp:Label ID="ltl_id1" runat="server" />　打印时间：<asp:Label ID="lbl_print1" runat="server" /></td></tr>
            <tr><td><asp:Label ID="truename" runat="server" Text="姓名" /></td><td><asp:Label ID="lbl_name1" runat="server" /></td><td>天数</td><td><asp:Label ID="lbl_day1" runat="server" /></td></tr>
            <tr><td>开始</td><td><asp:Label ID="lbl_from1" runat="server" /></td><td>结束</td><td><asp:Label ID="lbl_to1" runat="server" /></td></tr>
            <tr><td>原因</td><td colspan="3"><asp:Label ID="lbl_reason1" runat="server" /></td></tr>
            <tr><td style="height:40px"><asp:Label ID="Label1" runat="server" Text="申请人签字：" /></td><td style="height:40px"><asp:Label ID="Label2" runat="server" Text="部门主管签字：" /></td><td style="height:40px"><asp:Label ID="Label3" runat="server" Text="人事签字：" /></td><td style="height:40px"><asp:Label ID="Label4" runat="server" Text="总经理签字：" /></td></tr>
        </table>
        <table border="1" cellpadding="6" style="border-collapse:collapse;width:680px;margin-bottom:24px">
            <tr><td colspan="4"><b>请假单</b>　编号：<asp:Label ID="ltl_id2" runat="server" />　打印时间：<asp:Label ID="lbl_print2" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label5" runat="server" Text="姓名" /></td><td><asp:Label ID="lbl_name2" runat="server" /></td><td>天数</td><td><asp:Label ID="lbl_day2" runat="server" /></td></tr>
            <tr><td>开始</td><td><asp:Label ID="lbl_from2" runat="server" /></td><td>结束</td><td><asp:Label ID="lbl_to2" runat="server" /></td></tr>
            <tr><td>原因</td><td colspan="3"><asp:Label ID="lbl_reason2" runat="server" /></td></tr>
            <tr><td style="height:40px"><asp:Label ID="Label11" runat="server" Text="申请人签字：" /></td><td style="height:40px"><asp:Label ID="Label12" runat="server" Text="部门主管签字：" /></td><td style="height:40px"><asp:Label ID="Label13" runat="server" Text="人事签字：" /></td><td style="height:40px"><asp:Label ID="Label14" runat="server" Text="总经理签字：" /></td></tr>
        </table>
        <table border="1" cellpadding="6" style="border-collapse:collapse;width:680px;margin-bottom:24px">
            <tr><td colspan="4"><b>请假单</b>　编号：<asp:Label ID="ltl_id3" runat="server" />　打印时间：<asp:Label ID="lbl_print3" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label15" runat="server" Text="姓名" /></td><td><asp:Label ID="lbl_name3" runat="server" /></td><td>天数</td><td><asp:Label ID="lbl_day3" runat="server" /></td></tr>
            <tr><td>开始</td><td><asp:Label ID="lbl_from3" runat="server" /></td><td>结束</td><td><asp:Label ID="lbl_to3" runat="server" /></td></tr>
            <tr><td>原因</td><td colspan="3"><asp:Label ID="lbl_reason3" runat="server" /></td></tr>
            <tr><td style="height:40px"><asp:Label ID="Label21" runat="server" Text="申请人签字：" /></td><td style="height:40px"><asp:Label ID="Label22" runat="server" Text="部门主管签字：" /></td><td style="height:40px"><asp:Label ID="Label23" runat="server" Text="人事签字：" /></td><td style="height:40px"><asp:Label ID="Label24" runat="server" Text="总经理签字：" /></td></tr>
        </table>
    </form>
</body>
</html>
