<%@ Page Title="تجربة" Language="C#" MasterPageFile="~/Schema.master" AutoEventWireup="true" Inherits="_Test" %>
<asp:Content ID="Content1" ContentPlaceHolderID="Content" runat="server">
    <h2>تجربة</h2>
    <dx:ASPxButton ID="ASPxButton1" runat="server" Text="تجربة" OnClick="ASPxButton1_Click" />
</asp:Content>
