<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_excel_import_account" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
    SelectCommand="select id, f1, f2, f3, f4, f5, f6, error from excel_log where user_id = @user_id order by id">
    <SelectParameters>
        <asp:SessionParameter Name="user_id" SessionField="user_id" Type="Int32" />
    </SelectParameters>
</asp:SqlDataSource>
<p>ملف الحسابات (اسم الحساب، رقم الحساب الرئيسي، الجوال، رصيد مدين، رصيد دائن، العنوان):</p>
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
    <ClientSideEvents FileUploadComplete="function(s, e) { ASPxGridView1.PerformCallback('1'); }" />
</dx:ASPxUploadControl>
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="تحميل ملف نموذجي" OnCommand="ASPxButton1_Command" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="ASPxGridView1" DataSourceID="SqlDataSource1" KeyFieldName="id" OnCustomCallback="ASPxGridView1_CustomCallback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cpFailure) { s.cpFailure = false; s.SetVisible(true); } }" />
    <Columns>
        <dx:GridViewDataTextColumn FieldName="f1" Caption="اسم الحساب" />
        <dx:GridViewDataTextColumn FieldName="f2" Caption="رقم الحساب الرئيسي" />
        <dx:GridViewDataTextColumn FieldName="f3" Caption="الجوال" />
        <dx:GridViewDataTextColumn FieldName="f4" Caption="رصيد مدين" />
        <dx:GridViewDataTextColumn FieldName="f5" Caption="رصيد دائن" />
        <dx:GridViewDataTextColumn FieldName="f6" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="error" Caption="الخطأ" />
    </Columns>
</dx:ASPxGridView>
