<%@ Page Language="C#" Inherits="TEstCascade._Default" %>
<html>
<body>
<form id="form1" runat="server">
<asp:GridView ID="gvParent" runat="server" AutoGenerateColumns="false" OnRowCommand="gvParent_RowCommand" OnRowDataBound="gvParent_RowDataBound">
<Columns>
<asp:TemplateField><ItemTemplate>
<asp:ImageButton ID="btnImage" runat="server" CommandName="expand" ImageUrl="Images/add-button--thin-line--ios-7-interface-symbol_318-33624 (1).jpg" />
</ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="CUSTOMERID" HeaderText="Id" />
<asp:BoundField DataField="CUSTOMERNAME" HeaderText="Name" />
<asp:BoundField DataField="CUSTOMERADDRESS" HeaderText="Address" />
<asp:BoundField DataField="CUSTOMERNUMBER" HeaderText="Number" />
<asp:TemplateField><ItemTemplate>
<asp:GridView ID="gvChild" runat="server" Visible="false" DataSource='<%# GetChildRelation(Container.DataItem, "Relation") %>' />
</ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
</form>
</body>
</html>
