<%@ Page Title="تواصل معنا" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الترخيص غير مفعل</h2>
    <p>لم يتم الحفظ: ترخيص البرنامج على هذا الجهاز غير مفعل. يرجى التواصل مع الشركة المطورة لتفعيله.</p>
</asp:Content>
