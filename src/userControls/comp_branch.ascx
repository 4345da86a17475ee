<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_comp_branch" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, name from companies order by id" InsertCommand="insert into companies(name) values(@name)" UpdateCommand="update companies set name = @name where id = @id">
    <InsertParameters><asp:Parameter Name="name" Type="String" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" Type="String" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_comp" DataSourceID="SqlDataSource1" KeyFieldName="id" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated">
    <Toolbars>
        <dx:GridViewToolbar Name="toolbar">
            <Items>
                <dx:GridViewToolbarItem Name="New" Text="إضافة شركة" Command="New" />
                <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
            </Items>
        </dx:GridViewToolbar>
    </Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" EditFormSettings-Visible="false" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="الشركة" />
    </Columns>
    <Templates>
        <DetailRow>
            <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
                SelectCommand="select id, name, is_active from branches where comp_id = @comp_id order by id"
                InsertCommand="insert into branches(name, comp_id, is_active) values(@name, @comp_id, @is_active)"
                UpdateCommand="update branches set name = @name, is_active = @is_active where id = @id">
                <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="branch_comp_id" Type="Int32" /></SelectParameters>
                <InsertParameters><asp:Parameter Name="name" Type="String" /><asp:SessionParameter Name="comp_id" SessionField="branch_comp_id" Type="Int32" /><asp:Parameter Name="is_active" Type="Int32" /></InsertParameters>
                <UpdateParameters><asp:Parameter Name="name" Type="String" /><asp:Parameter Name="is_active" Type="Int32" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
            </asp:SqlDataSource>
            <dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource2" KeyFieldName="id" OnBeforePerformDataSelect="detailGrid_DataSelect"
                OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize" OnInitNewRow="ASPxGridView2_InitNewRow">
                <Toolbars>
                    <dx:GridViewToolbar Name="toolbar">
                        <Items>
                            <dx:GridViewToolbarItem Name="New" Text="إضافة فرع" Command="New" />
                            <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
                        </Items>
                    </dx:GridViewToolbar>
                </Toolbars>
                <Columns>
                    <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" EditFormSettings-Visible="false" />
                    <dx:GridViewDataTextColumn FieldName="name" Caption="الفرع" />
                    <dx:GridViewDataComboBoxColumn FieldName="is_active" Caption="فعال">
                        <PropertiesComboBox ValueType="System.Int32">
                            <Items>
                                <dx:ListEditItem Text="نعم" Value="1" />
                                <dx:ListEditItem Text="لا" Value="0" />
                            </Items>
                        </PropertiesComboBox>
                    </dx:GridViewDataComboBoxColumn>
                </Columns>
            </dx:ASPxGridView>
        </DetailRow>
    </Templates>
</dx:ASPxGridView>
<script type="text/javascript">
    function editor_KeyDown(s, e) {
        if (e.htmlEvent.keyCode != 13)
            return;
        e.htmlEvent.preventDefault();
        grid_comp.UpdateEdit();
    }
    function editor_KeyDown2(s, e) {
        if (e.htmlEvent.keyCode != 13)
            return;
        e.htmlEvent.preventDefault();
        window[e.htmlEvent.target.closest('[id$="ASPxGridView2"]').id].UpdateEdit();
    }
</script>
