<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_add_item" %>
<asp:SqlDataSource ID="SqlDataSource_types" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, name from item_types order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="ASPxCallbackPanel2_item" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection>
        <dx:PanelContent runat="server">
            <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" HeaderText="إضافة صنف">
                <ContentCollection>
                    <dx:PopupControlContentControl runat="server">
                        <dx:ASPxPanel ID="ASPxPanel1" runat="server">
                            <PanelCollection>
                                <dx:PanelContent runat="server">
                                    <p>اسم الصنف: <dx:ASPxTextBox ID="acc_name_add" runat="server" /></p>
                                    <p>نوع الصنف: <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_types" TextField="name" ValueField="id" ValueType="System.Int32" /></p>
                                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" UseSubmitBehavior="false">
                                        <ClientSideEvents Click="function(s, e) { ASPxCallbackPanel2_item.PerformCallback('1'); }" />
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
