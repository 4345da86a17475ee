<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_upgrade_uc" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection>
        <dx:PanelContent runat="server">
        <p><dx:ASPxLabel ID="ASPxLabel_desc" runat="server" /></p>
        <iframe id="urIframe" runat="server" style="width:100%;height:400px;border:1px solid #ccc"></iframe>
        </dx:PanelContent>
    </PanelCollection>
</dx:ASPxCallbackPanel>
