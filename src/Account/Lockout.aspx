<%@ Page Title="الحساب مقفل" Language="C#" MasterPageFile="~/LightScheme.master" AutoEventWireup="true" Inherits="Lockout" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الحساب مقفل</h2>
    <p>تم قفل هذا الحساب مؤقتاً بعد محاولات دخول غير صحيحة. حاول مرة أخرى لاحقاً.</p>
</asp:Content>
