/*
 * Drives a master-detail pair of grids and has no permission checks. Each detail grid saves its
 * master row key in Session["branch_comp_id"] when it selects data. Both grids focus the name
 * editor and attach client key-down scripts to their text box editors, and new rows in the second
 * grid start active.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;


public partial class userControls_comp_branch : System.Web.UI.UserControl
{

   
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        // The key is written each time a detail grid binds, so the last detail grid to bind sets
        // the session value.
        Session["branch_comp_id"] = (sender as DevExpress.Web.ASPxGridView).GetMasterRowKeyValue();
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {

        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        // Only text box editors get the key handler; other editor types return here.
        DevExpress.Web.ASPxTextBox textBox = e.Editor as DevExpress.Web.ASPxTextBox;
        if (textBox == null)
            return;


        textBox.ClientSideEvents.KeyDown = "editor_KeyDown";
    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {

        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        DevExpress.Web.ASPxTextBox textBox = e.Editor as DevExpress.Web.ASPxTextBox;
        if (textBox == null)
            return;


        // The second grid uses its own client function, editor_KeyDown2, so the two grids handle
        // keys separately.
        textBox.ClientSideEvents.KeyDown = "editor_KeyDown2";
    }

    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        
    }




    protected void ASPxGridView2_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        
        // New rows get is_active set to 1 before the editor opens.
        e.NewValues["is_active"] = 1;
    }
}
