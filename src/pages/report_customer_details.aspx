<%@ Page Title="كشف حساب تفصيلي" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_customer_details" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>كشف حساب تفصيلي</h2>
</asp:Content>
