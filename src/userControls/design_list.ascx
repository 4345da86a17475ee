<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_design_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select a.id, a.bill_no2, a.date_, a.param2, a.qty, a.cost_t amount, case a.status when 0 then 'جديد' when 1 then 'قيد التنفيذ' when 2 then 'منتهي' else 'مستلم' end status_name, a.remarks from bills3 a where a.tr_type = @tr_type and a.comp_id = @comp_id order by a.id desc">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
        <asp:QueryStringParameter Name="tr_type" QueryStringField="t" Type="Int32" DefaultValue="41" />
    </SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <ClientSideEvents RowDblClick="function(s, e) { s.PerformCallback('1'); }" EndCallback="function(s, e) { if (s.cp_redirect) { s.cp_redirect = false; window.location.href = s.cp_redirect_url; } }" />
    <Toolbars>
        <dx:GridViewToolbar Name="toolbar">
            <Items>
                <dx:GridViewToolbarItem Name="New" Text="إضافة" />
                <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
                <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
                <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
                <dx:GridViewToolbarItem Name="ExportToPDF" Text="تصدير PDF" />
                <dx:GridViewToolbarItem Name="ExportToXLS" Text="تصدير XLS" />
                <dx:GridViewToolbarItem Name="ExportToXLSX" Text="تصدير XLSX" />
            </Items>
        </dx:GridViewToolbar>
    </Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="الرقم" />
        <dx:GridViewDataTextColumn FieldName="date_" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="param2" Caption="المنتج" />
        <dx:GridViewDataTextColumn FieldName="qty" Caption="الكمية" />
        <dx:GridViewDataTextColumn FieldName="amount" Caption="التكلفة" />
        <dx:GridViewDataTextColumn FieldName="status_name" Caption="الحالة" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
    </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
