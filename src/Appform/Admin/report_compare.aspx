<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Report_Compare" %>
<%@ Register TagPrefix="asp" Namespace="System.Web.UI.DataVisualization.Charting" Assembly="System.Web.DataVisualization" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>每天的请假和加班申请数</h3>
    <p>从 <asp:TextBox ID="txt_start" runat="server" Columns="10" /> 到 <asp:TextBox ID="txt_end" runat="server" Columns="10" />
        <asp:RadioButtonList ID="RadioButtonList1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonList1_SelectedIndexChanged">
            <asp:ListItem Value="Column" Text="柱形图" Selected="True" />
            <asp:ListItem Value="StackedColumn" Text="堆积柱形图" />
            <asp:ListItem Value="Spline" Text="曲线图" />
        </asp:RadioButtonList></p>
    <asp:Chart ID="Chart1" runat="server" Width="800" Height="400">
        <Series>
            <asp:Series Name="Series1" LegendText="请假" ChartType="Column" />
            <asp:Series Name="Series2" LegendText="加班" ChartType="Column" />
        </Series>
        <ChartAreas>
            <asp:ChartArea Name="ChartArea1" />
        </ChartAreas>
    </asp:Chart>
</asp:Content>
