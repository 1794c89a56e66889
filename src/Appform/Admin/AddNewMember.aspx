<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Admin.AddNewMember" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加员工</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>添加员工</h3>
        <asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" DefaultMode="Insert" AutoGenerateRows="false" CellPadding="3">
            <Fields>
                <asp:BoundField DataField="department" HeaderText="部门" />
                <asp:BoundField DataField="groupname" HeaderText="组别" />
                <asp:BoundField DataField="product" HeaderText="产品" />
                <asp:BoundField DataField="workstage" HeaderText="工序" />
                <asp:BoundField DataField="username" HeaderText="姓名" />
                <asp:TemplateField HeaderText="员工号">
                    <InsertItemTemplate>
                        <asp:TextBox ID="txt_staffcode" runat="server" Text='<%# Bind("staffcode") %>' />
                        <asp:RequiredFieldValidator ID="rfv_staffcode" runat="server" ControlToValidate="txt_staffcode" ErrorMessage="请输入员工号" Display="Dynamic" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="sex" HeaderText="性别" />
                <asp:BoundField DataField="nation" HeaderText="国籍" />
                <asp:BoundField DataField="province" HeaderText="省" />
                <asp:BoundField DataField="city" HeaderText="市" />
                <asp:BoundField DataField="area" HeaderText="区" />
                <asp:BoundField DataField="address" HeaderText="居住地址" />
                <asp:BoundField DataField="tel" HeaderText="联系电话" />
                <asp:BoundField DataField="busno" HeaderText="班车" />
                <asp:BoundField DataField="busstation" HeaderText="站台" />
                <asp:BoundField DataField="profileno" HeaderText="档案号" />
                <asp:BoundField DataField="comingindate" HeaderText="入职日期" />
                <asp:BoundField DataField="regulardate" HeaderText="转正日期" />
                <asp:BoundField DataField="title" HeaderText="职位" />
                <asp:BoundField DataField="note" HeaderText="备注" />
                <asp:CommandField ShowInsertButton="true" InsertText="添加" CancelText="清空" />
            </Fields>
        </asp:DetailsView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
            SelectCommand="select * from appform_members where id=@id"
            InsertCommand="insert into appform_members(department,groupname,product,workstage,username,staffcode,sex,nation,province,city,area,address,tel,busno,busstation,profileno,comingindate,regulardate,title,note) values(@department,@groupname,@product,@workstage,@username,@staffcode,@sex,@nation,@province,@city,@area,@address,@tel,@busno,@busstation,@profileno,@comingindate,@regulardate,@title,@note)">
            <SelectParameters>
                <asp:Parameter Name="id" Type="Int32" DefaultValue="0" />
            </SelectParameters>
            <InsertParameters>
                <asp:Parameter Name="department" Type="String" />
                <asp:Parameter Name="groupname" Type="String" />
                <asp:Parameter Name="product" Type="String" />
                <asp:Parameter Name="workstage" Type="String" />
                <asp:Parameter Name="username" Type="String" />
                <asp:Parameter Name="staffcode" Type="String" />
                <asp:Parameter Name="sex" Type="String" />
                <asp:Parameter Name="nation" Type="String" />
                <asp:Parameter Name="province" Type="String" />
                <asp:Parameter Name="city" Type="String" />
                <asp:Parameter Name="area" Type="String" />
                <asp:Parameter Name="address" Type="String" />
                <asp:Parameter Name="tel" Type="String" />
                <asp:Parameter Name="busno" Type="String" />
                <asp:Parameter Name="busstation" Type="String" />
                <asp:Parameter Name="profileno" Type="String" />
                <asp:Parameter Name="comingindate" Type="DateTime" />
                <asp:Parameter Name="regulardate" Type="DateTime" />
                <asp:Parameter Name="title" Type="String" />
                <asp:Parameter Name="note" Type="String" />
            </InsertParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
