<%@ Page Title="إضافة رقم جوال" Language="C#" MasterPageFile="~/LightScheme.master" AutoEventWireup="true" Inherits="AddPhoneNumber" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>إضافة رقم جوال</h2>
    <p>رقم الجوال: <asp:TextBox ID="PhoneNumber" runat="server" TextMode="Phone" /></p>
    <asp:Button ID="Submit" runat="server" Text="إرسال رمز التحقق" OnClick="PhoneNumber_Click" />
</asp:Content>
