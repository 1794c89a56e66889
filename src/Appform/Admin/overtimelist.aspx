<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" EnableEventValidation="false" Inherits="Appform.Admin.Overtimelist" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>加班列表</h3>
    <p><asp:LinkButton ID="LinkButton1" runat="server" Text="导出 Excel" OnClick="LinkButton1_Click" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false"
        CssClass="list" EmptyDataText="没有记录">
        <Columns>
            <asp:BoundField DataField="staffcode" HeaderText="工号" />
            <asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="department" HeaderText="部门" />
            <asp:BoundField DataField="fromdate" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="todate" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="totalhour" HeaderText="分钟" />
            <asp:BoundField DataField="overtimetype" HeaderText="加班类型" />
            <asp:BoundField DataField="paytype" HeaderText="补偿方式" />
            <asp:BoundField DataField="reason" HeaderText="原因" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
        SelectCommand="select staffcode, displayname, department, fromdate, todate, totalhour, overtimetype, paytype, reason from v_overtimelist order by fromdate desc" />
</asp:Content>
