<%@ Page Title="ترحيل الجرد" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_inv_check" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>ترحيل الجرد</h2>
</asp:Content>
