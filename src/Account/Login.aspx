<%@ Page Title="تسجيل الدخول" Language="C#" MasterPageFile="~/LightScheme.master" AutoEventWireup="true" Inherits="Account_Login" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تسجيل الدخول</h2>
    <p><asp:Literal ID="FailureText" runat="server" EnableViewState="false" /></p>
    <p>اسم المستخدم: <asp:TextBox ID="UserName" runat="server" /></p>
    <p>كلمة المرور: <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
    <asp:Button ID="LogIn" runat="server" Text="دخول" OnClick="LogIn_Click" />
</asp:Content>
