<%@ Page Language="C#" MasterPageFile="m.master" AutoEventWireup="true" Inherits="Appform.M.Overtime_New" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>加班申请 / Overtime</h3>
    <p>
        姓名 / Name: <asp:Literal ID="lt_displayname" runat="server" /> (<asp:Literal ID="lt_loginname" runat="server" />)<br />
        工号 / Staff code: <asp:Literal ID="lt_staffcode" runat="server" /><br />
        部门 / Dept: <asp:Literal ID="lt_dept" runat="server" /><br />
        邮箱 / Email: <asp:Literal ID="lt_email" runat="server" />
    </p>
    <p>开始 / From<br /><input type="text" id="dt1" name="dt1" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["dt1"] ?? initdt1) %>" onchange="calc()" /></p>
    <p>结束 / To<br /><input type="text" id="dt2" name="dt2" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["dt2"] ?? initdt2) %>" onchange="calc()" /></p>
    <p>共计 / Total<br /><input type="text" id="total" name="total" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["total"] ?? "") %>" size="6" /> 小时 / hours</p>
    <p>
        <asp:RadioButton ID="cb_ot_normal" runat="server" GroupName="ottype" Text="平常加班" Checked="true" /><br />
        <asp:RadioButton ID="cb_ot_week" runat="server" GroupName="ottype" Text="周末加班" /><br />
        <asp:RadioButton ID="cb_ot_holiday" runat="server" GroupName="ottype" Text="节假日加班" />
    </p>
    <p>
        <asp:RadioButton ID="cb_pay_pay" runat="server" GroupName="paytype" Text="支付加班费" Checked="true" /><br />
        <asp:RadioButton ID="cb_pay_leave" runat="server" GroupName="paytype" Text="调休" />
    </p>
    <p>原因 / Reason<br /><asp:TextBox ID="txt_reason" runat="server" TextMode="MultiLine" Rows="3" Columns="30" /></p>
    <asp:Button ID="btn_submit" runat="server" Text="提交" OnClick="btn_submit_Click" />
    <script>
        function calc() {
            var p1 = document.getElementById('dt1').value.split(/[-: \/]/), p2 = document.getElementById('dt2').value.split(/[-: \/]/);
            var h = (new Date(p2[0], p2[1] - 1, p2[2], p2[3], p2[4]) - new Date(p1[0], p1[1] - 1, p1[2], p1[3], p1[4])) / 3600000;
            if (!isNaN(h) && h > 0) document.getElementById('total').value = h;
        }
        if (document.getElementById('total').value == '') calc();
    </script>
</asp:Content>
