<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_add_account" %>
<asp:SqlDataSource ID="SqlDataSource_parent" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, id || ' - ' || name name from account_tree order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="ASPxCallbackPanel2_account" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection>
        <dx:PanelContent runat="server">
            <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" HeaderText="إضافة حساب">
                <ContentCollection>
                    <dx:PopupControlContentControl runat="server">
                        <dx:ASPxPanel ID="ASPxPanel1" runat="server">
                            <PanelCollection>
                                <dx:PanelContent runat="server">
                                    <p>اسم الحساب: <dx:ASPxTextBox ID="acc_name_add" runat="server" /></p>
                                    <p>الحساب الرئيسي: <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_parent" TextField="name" ValueField="id" ValueType="System.Int32" /></p>
                                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" UseSubmitBehavior="false">
                                        <ClientSideEvents Click="function(s, e) { ASPxCallbackPanel2_account.PerformCallback('1'); }" />
                                    </dx:ASPxButton>
                                </dx:PanelContent>
                            </PanelCollection>
                        </dx:ASPxPanel>
                    </dx:PopupControlContentControl>
                </ContentCollection>
            </dx:ASPxPopupControl>
        </dx:PanelContent>
    </PanelCollection>
</dx:ASPxCallbackPanel>
<script type="text/javascript">
    function editor_KeyDown(s, e) {
        if (e.htmlEvent.keyCode != 13)
            return;
        e.htmlEvent.preventDefault();
        ASPxCallbackPanel2_account.PerformCallback('1');
    }
</script>
