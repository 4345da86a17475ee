<%@ Page Title="ميزان المراجعة" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_trail_balance" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>ميزان المراجعة</h2>
</asp:Content>
