<%@ Page Title="الرئيسية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="_Default" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>مرحباً بك</h2>
    <p>اختر من القائمة ما تريد العمل عليه.</p>
</asp:Content>
