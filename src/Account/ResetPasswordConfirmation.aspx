<%@ Page Title="تم تغيير كلمة المرور" Language="C#" MasterPageFile="~/LightScheme.master" AutoEventWireup="true" Inherits="ResetPasswordConfirmation" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تم تغيير كلمة المرور</h2>
    <p>تم تغيير كلمة المرور. <asp:HyperLink ID="LoginLink" runat="server" NavigateUrl="~/Account/Login.aspx">سجل الدخول</asp:HyperLink></p>
</asp:Content>
