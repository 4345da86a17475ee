<%@ Page Title="نسخ احتياطي لقاعدة البيانات" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_backup_db" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>نسخ احتياطي لقاعدة البيانات</h2>
</asp:Content>
