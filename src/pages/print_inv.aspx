<%@ Page Title="جرد مخزني" Language="C#" MasterPageFile="~/LightMaster2.Master" AutoEventWireup="true" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>جرد مخزني</h2>
<asp:SqlDataSource ID="HeaderSource" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select a.bill_no2, a.date_, b.name br_name, a.remarks from bills2 a left join branches b on b.id = a.br_id where a.id = @id">
    <SelectParameters>
        <asp:SessionParameter Name="id" SessionField="inv_tr_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="LinesSource" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select i.name item_name, u.name unit_name, t.qty, null cost_price, null total from bill_transactions2 t left join items i on i.id = t.item_id left join units u on u.id = t.unit_id where t.bill_id = @id order by t.id">
    <SelectParameters>
        <asp:SessionParameter Name="id" SessionField="inv_tr_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
    <asp:DetailsView ID="Header" runat="server" DataSourceID="HeaderSource" AutoGenerateRows="false">
        <Fields>
            <asp:BoundField DataField="bill_no2" HeaderText="الرقم" />
            <asp:BoundField DataField="date_" HeaderText="التاريخ" DataFormatString="{0:yyyy-MM-dd}" />
            <asp:BoundField DataField="br_name" HeaderText="الفرع" />
            <asp:BoundField DataField="remarks" HeaderText="ملاحظات" />
        </Fields>
    </asp:DetailsView>
    <asp:GridView ID="Lines" runat="server" DataSourceID="LinesSource" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="item_name" HeaderText="الصنف" />
            <asp:BoundField DataField="unit_name" HeaderText="الوحدة" />
            <asp:BoundField DataField="qty" HeaderText="الكمية" />
            <asp:BoundField DataField="cost_price" HeaderText="السعر" />
            <asp:BoundField DataField="total" HeaderText="الإجمالي" />
        </Columns>
    </asp:GridView>
</asp:Content>
