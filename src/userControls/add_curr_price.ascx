<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_add_curr_price" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="ASPxCallbackPanel_add_curr_price" OnCallback="ASPxCallbackPanel_add_curr_Callback">
    <PanelCollection>
        <dx:PanelContent runat="server">
            <dx:ASPxPopupControl ID="ASPxPopupControl_add_curr" runat="server" HeaderText="إضافة سعر العملة">
                <ContentCollection>
                    <dx:PopupControlContentControl runat="server">
                        <dx:ASPxPanel ID="ASPxPanel1" runat="server">
                            <PanelCollection>
                                <dx:PanelContent runat="server">
                                    <p>العملة: <dx:ASPxTextBox ID="curr_name_" runat="server" ReadOnly="true" /></p>
                                    <p>التاريخ: <dx:ASPxTextBox ID="curr_price_date_" runat="server" ReadOnly="true" /></p>
                                    <p>السعر: <dx:ASPxSpinEdit ID="curr_price_value" runat="server" /></p>
                                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" UseSubmitBehavior="false">
                                        <ClientSideEvents Click="function(s, e) { ASPxCallbackPanel_add_curr_price.PerformCallback('1'); }" />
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
