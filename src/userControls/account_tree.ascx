<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_account_tree" %>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_parents" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select 0 id, '-' name union all select id, id || ' - ' || name from account_tree order by id" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select a.id acc_id, a.name acc_name, a.parent_id, '' acc_parent, 0 acc_type, a.id::text acc_no, '' phone, '' email, '' address from account_tree a where a.parent_id = 0
        union all select a.id + 1000000, a.name, a.acc_p_id, '', 1, a.acc_no, a.gsm, a.email, a.address from customers a where a.acc_p_id = 0 and a.comp_id = @comp_id order by acc_id">
    <SelectParameters>
        <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" Type="Int32" DefaultValue="0" />
    </SelectParameters>
</asp:SqlDataSource>
<p>الشركة:
    <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32">
        <ClientSideEvents SelectedIndexChanged="function(s, e) { ASPxGridView1.PerformCallback('0'); }" />
    </dx:ASPxComboBox>
</p>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="ASPxGridView1" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility"
    OnDataBinding="ASPxGridView1_DataBinding" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick">
    <Toolbars>
        <dx:GridViewToolbar Name="toolbar">
            <Items>
                <dx:GridViewToolbarItem Name="New" Text="إضافة حساب" Command="New" />
                <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
                <dx:GridViewToolbarItem Name="Import" Text="استيراد من Excel" />
                <dx:GridViewToolbarItem Name="ExportToPDF" Text="تصدير PDF" />
                <dx:GridViewToolbarItem Name="ExportToXLS" Text="تصدير XLS" />
                <dx:GridViewToolbarItem Name="ExportToXLSX" Text="تصدير XLSX" />
            </Items>
        </dx:GridViewToolbar>
    </Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="acc_id" Caption="الرقم" EditFormSettings-Visible="false" />
        <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
        <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
            <PropertiesComboBox ValueType="System.Int32">
                <Items>
                    <dx:ListEditItem Text="رئيسي" Value="0" />
                    <dx:ListEditItem Text="فرعي" Value="1" />
                </Items>
                <ClientSideEvents SelectedIndexChanged="function(s, e) { ASPxGridView1.PerformCallback(ASPxGridView1.GetEditValue('parent_id') + '|' + ASPxGridView1.GetEditValue('acc_type')); }" />
            </PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي">
            <PropertiesComboBox DataSourceID="SqlDataSource_parents" TextField="name" ValueField="id" ValueType="System.Int32">
                <ClientSideEvents SelectedIndexChanged="function(s, e) { ASPxGridView1.PerformCallback(ASPxGridView1.GetEditValue('parent_id') + '|' + ASPxGridView1.GetEditValue('acc_type')); }" />
            </PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
        <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
        <dx:GridViewDataTextColumn FieldName="email" Caption="البريد" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
    </Columns>
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
