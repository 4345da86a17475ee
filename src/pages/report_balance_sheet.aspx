<%@ Page Title="الميزانية العمومية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_balance_sheet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الميزانية العمومية</h2>
</asp:Content>
