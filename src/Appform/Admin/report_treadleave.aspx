<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Report_TreadLeave" %>
<%@ Register TagPrefix="asp" Namespace="System.Web.UI.DataVisualization.Charting" Assembly="System.Web.DataVisualization" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>每天的请假申请数</h3>
    <p>从 <asp:TextBox ID="txt_start" runat="server" Columns="10" /> 到 <asp:TextBox ID="txt_end" runat="server" Columns="10" />
        <asp:Button ID="Button2" runat="server" Text="查询" OnClick="Button2_Click" />
        <asp:RadioButtonList ID="rbl_charttype" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rbl_charttype_SelectedIndexChanged">
            <asp:ListItem Value="column" Text="柱形图" Selected="True" />
            <asp:ListItem Value="line" Text="折线图" />
        </asp:RadioButtonList></p>
    <asp:Chart ID="Chart1" runat="server" Width="800" Height="400">
        <Series>
            <asp:Series Name="Series1" LegendText="请假" ChartType="Column" />
        </Series>
        <ChartAreas>
            <asp:ChartArea Name="ChartArea1" />
        </ChartAreas>
    </asp:Chart>
</asp:Content>
