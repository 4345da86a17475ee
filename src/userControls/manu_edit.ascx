<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_manu_edit" %>
<%@ Register Src="~/userControls/Modal_Add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select a.*, a.qty - a.qty_p qty_rest from bills3 a where a.id = @id and a.tr_type = @tr_type">
    <SelectParameters>
        <asp:SessionParameter Name="id" SessionField="bill3_tr_id" Type="Int32" />
        <asp:Parameter Name="tr_type" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_design" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, bill_no2::text bill_no2 from bills3 where tr_type = 41 and comp_id = @comp_id and item_id = @item_id order by id">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
        <asp:Parameter Name="item_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_br" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, name from branches where comp_id = @comp_id and is_active = 1 order by id">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id item_id, name from items where comp_id = @comp_id order by name">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>" CancelSelectOnNullParameter="false"
    SelectCommand="select distinct b.name from units b left join unit_item a on a.unit_id = b.id where cast(@item_id as integer) is null or a.item_id = cast(@item_id as integer) order by b.name">
    <SelectParameters>
        <asp:Parameter Name="item_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select b.id, b.name from units b join unit_item a on a.unit_id = b.id where a.item_id = @item_id order by a.u_val, b.id">
    <SelectParameters>
        <asp:Parameter Name="item_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select -1 id, 'بدون ضريبة' name union all select id, name from taxes order by id"></asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select a.no_ id, a.item_id, (select name from units where id = a.unit_id) unit_id, a.qty, round(a.price * a.u_val, 4) item_price, a.qty * a.price * a.u_val item_total, a.tax_id, a.t_val, a.d_val, a.u_cost2, a.remark, 1 selected from items_temp a where a.session_id = @session_id and a.user_id = @user_id order by a.no_">
    <SelectParameters>
        <asp:SessionParameter Name="session_id" SessionField="session_id" Type="String" />
        <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="ASPxCallbackPanel1" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cp_redirect) { s.cp_redirect = false; window.location.href = s.cp_redirect_url; } if (s.cp_bill_succ) { s.cp_bill_succ = false; alert('تم الحفظ'); } if (s.cp_error) { s.cp_error = false; alert('تعذر الحفظ'); } }" />
    <PanelCollection>
        <dx:PanelContent runat="server">
<dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
    <Items>
        <dx:LayoutGroup Name="form_title" Caption="أمر إنتاج">
            <Items>
                    <dx:LayoutItem Caption="رقم المستند" FieldName="id">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الرقم المرجعي" FieldName="bill_no2">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxDateEdit ID="date_" runat="server" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="المنتج" FieldName="item_id">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxComboBox ID="cus_name" runat="server" DropDownStyle="DropDown" DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" OnButtonClick="cus_name_ButtonClick" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="التصميم" FieldName="order_id">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxComboBox ID="order_id" runat="server" DataSourceID="SqlDataSource_design" TextField="bill_no2" ValueField="id" OnItemsRequestedByFilterCondition="tr_unit_ItemsRequestedByFilterCondition" OnItemRequestedByValue="tr_unit_ItemRequestedByValue" OnValueChanged="order_id_ValueChanged"><ClientSideEvents ValueChanged="function(s, e) { ASPxCallbackPanel1.PerformCallback('-400'); }" /></dx:ASPxComboBox>
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الكمية" FieldName="qty">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="tr_qty" runat="server"><ClientSideEvents ValueChanged="function(s, e) { ASPxCallbackPanel1.PerformCallback('-500'); }" /></dx:ASPxTextBox>
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الوحدة" FieldName="unit_id">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxComboBox ID="tr_unit" runat="server" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32" OnItemsRequestedByFilterCondition="tr_unit_ItemsRequestedByFilterCondition" OnItemRequestedByValue="tr_unit_ItemRequestedByValue"><ClientSideEvents ValueChanged="function(s, e) { ASPxCallbackPanel1.PerformCallback('-500'); }" /></dx:ASPxComboBox>
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الفرع" FieldName="br_id3">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxComboBox ID="br_name" runat="server" DataSourceID="SqlDataSource_br" TextField="name" ValueField="id" ValueType="System.Int32" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="التكلفة" FieldName="cost_t">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="cost_t" runat="server" ReadOnly="true" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الحالة" FieldName="status">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="tr_status" runat="server" ReadOnly="true" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الكمية المتبقية" FieldName="qty_rest">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="qty_rest" runat="server" ReadOnly="true" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الكمية المنتجة">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="item_type_add" runat="server" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="ملاحظات" FieldName="remarks">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxTextBox ID="remarks" runat="server" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="نوع الخصم">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxRadioButtonList ID="discount_type" runat="server"><Items><dx:ListEditItem Text="نسبة" Value="0" /><dx:ListEditItem Text="مبلغ" Value="1" /></Items></dx:ASPxRadioButtonList>
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="الخصم">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxSpinEdit ID="discount" runat="server"><ClientSideEvents ValueChanged="function(s, e) { hf_change.Set('cbVal', '1'); ASPxCallbackPanel1.PerformCallback('2'); }" /></dx:ASPxSpinEdit>
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ" FieldName="amount">
                        <LayoutItemNestedControlCollection>
                            <dx:LayoutItemNestedControlContainer runat="server">
                                <dx:ASPxSpinEdit ID="amount" runat="server" ReadOnly="true" OnValidation="amount_Validation" OnButtonClick="amount_ButtonClick" />
                            </dx:LayoutItemNestedControlContainer>
                        </LayoutItemNestedControlCollection>
                    </dx:LayoutItem>
            </Items>
        </dx:LayoutGroup>
    </Items>
</dx:ASPxFormLayout>
<dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
<dx:ASPxHiddenField ID="hf" runat="server" />
<dx:ASPxHiddenField ID="hf_opt" runat="server" />
<dx:ASPxHiddenField ID="hf_tr_id" runat="server" />
<dx:ASPxHiddenField ID="hf_b_tr_id" runat="server" />
<dx:ASPxHiddenField ID="hf_change" runat="server" ClientInstanceName="hf_change" />
<dx:ASPxHiddenField ID="h_item_id" runat="server" />
<dx:ASPxHiddenField ID="hf_factor" runat="server" />
<dx:ASPxHint ID="ASPxHint1" runat="server" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="ASPxGridView1" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
    OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow" OnRowUpdating="ASPxGridView1_RowUpdating"
    OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnCustomCallback="ASPxGridView1_CustomCallback">
    <SettingsEditing Mode="Batch" />
    <ClientSideEvents EndCallback="function(s, e) { if (s.cpAddAccount) { s.cpAddAccount = false; ASPxCallbackPanel1.PerformCallback(s.cpCusName); } else if (s.cpHasChnage) { s.cpHasChnage = false; ASPxCallbackPanel1.PerformCallback('11'); } }" />
    <Columns>
        <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" DropDownStyle="DropDown" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="name" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
        <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
        <dx:GridViewDataSpinEditColumn FieldName="item_total" Caption="الإجمالي" ReadOnly="true" />
        <dx:GridViewDataComboBoxColumn FieldName="tax_id" Caption="الضريبة">
            <PropertiesComboBox DataSourceID="SqlDataSource_tax" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
        <dx:GridViewDataTextColumn FieldName="selected" Caption="تحديد" />
    </Columns>
    <TotalSummary>
        <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
        <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" />
        <dx:ASPxSummaryItem FieldName="d_val" SummaryType="Sum" Tag="C3_Sum" />
        <dx:ASPxSummaryItem FieldName="u_cost2" SummaryType="Sum" Tag="C4_Sum" />
    </TotalSummary>
</dx:ASPxGridView>
<dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" OnLoad="btnAdd_Load"><ClientSideEvents Click="function(s, e) { ASPxCallbackPanel1.PerformCallback('1'); }" /></dx:ASPxButton>
<dx:ASPxButton ID="btn_delete" runat="server" Text="حذف"><ClientSideEvents Click="function(s, e) { ASPxCallbackPanel1.PerformCallback('-1'); }" /></dx:ASPxButton>
<dx:ASPxButton ID="btn_start" runat="server" Text="بدء التنفيذ"><ClientSideEvents Click="function(s, e) { ASPxCallbackPanel1.PerformCallback('-600'); }" /></dx:ASPxButton>
<dx:ASPxButton ID="btn_finish" runat="server" Text="إنهاء"><ClientSideEvents Click="function(s, e) { ASPxCallbackPanel1.PerformCallback('-700'); }" /></dx:ASPxButton>
<dx:ASPxButton ID="btn_insert" runat="server" Text="توريد"><ClientSideEvents Click="function(s, e) { ASPxCallbackPanel1.PerformCallback('-800'); }" /></dx:ASPxButton>
        </dx:PanelContent>
    </PanelCollection>
</dx:ASPxCallbackPanel>
<uc:add_account ID="add_account" runat="server" OnAccountAdded="UserControlChild1_AccountAdded" />
<uc:add_item ID="add_item" runat="server" />
<script type="text/javascript" src="../Scripts/item_lookup.js"></script>
<script type="text/javascript">item_lookup('add_manu.aspx', { curr_name_: '', tr_type_: '<%= Session["tr_type"] %>', branch_id_: '<%= Session["br_id"] %>', b_tr_id: '' });</script>
