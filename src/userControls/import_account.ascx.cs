/*
 * Imports accounts from an uploaded Excel workbook. On first load it creates the excel_log staging
 * table if needed and clears this user's rows. An upload is saved under a random name, read row by
 * row into excel_log through Excel interop, and then deleted. A grid callback with parameter "1"
 * runs validate_excel_account. When that returns "0" and staged rows exist, the user goes to
 * add_account_tree.aspx; any other result rebinds the grid and sets cpFailure for the client.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Microsoft.Office.Interop.Excel;
using System.IO;

public partial class userControls_excel_import_account : mohaseb.ControlBase
{
    /// <summary>
    /// Both ids are replaced from session on each load and again in process_data; user_id scopes
    /// every excel_log insert and delete.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";

    const string UploadDirectory = "~/UploadFiles/";
    protected void Page_Load(object sender, EventArgs e)

    {
        
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        
            
        if(!IsPostBack)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            create_table();
            ASPxGridView1.DataBind();
            // ClientVisible=false still renders the grid, hidden, so client script can show it
            // later.
            ASPxGridView1.ClientVisible = false;
        }
       
        

    }


    private void create_table()
    {
        DB.fun d = define_db();
        string sq = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
        string sq2 = "delete from excel_log where user_id="+user_id;
        // Runs in one transaction: first create the table if it is missing, then clear this user's
        // earlier staging rows.
        d.ExecuteTransaction(new string[] { sq,sq2});

    }
    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {

        string ex = System.IO.Path.GetExtension(e.UploadedFile.FileName);
        // A random name keeps uploads from overwriting each other, while the original extension is
        // kept.
        string pr = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), ex);
        string path = UploadDirectory + pr;
        string file_path = MapPath(path);
        e.UploadedFile.SaveAs(file_path);
        string fileName = e.UploadedFile.FileName;
        string fileUrl = ResolveClientUrl(path);
        long fileSizeInKilobytes = e.UploadedFile.ContentLength / 1024;
        string fileSize = fileSizeInKilobytes.ToString() + " KB";

        // The client receives name|url|size, with the size in whole kilobytes; for example, 1500
        // bytes gives "1 KB".
        e.CallbackData = fileName + "|" + fileUrl + "|" + fileSize;

        process_data(file_path);
        File.Delete(file_path);
    }


    private void process_data(string file_name)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        Microsoft.Office.Interop.Excel.Application ex;
        ex = new Microsoft.Office.Interop.Excel.Application();
        Microsoft.Office.Interop.Excel.Workbook ExcelWorkbook;
        if (ex != null)
        {
            try
            {
                // The third argument opens the workbook read-only; only the first sheet is read.
                ExcelWorkbook = ex.Workbooks.Open(file_name, 0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)ExcelWorkbook.Sheets[1];
                Microsoft.Office.Interop.Excel.Range ExcelRange = ExcelWorksheet.UsedRange;



                //Get the Used Rows Count.
                int i, j;
                // UsedRange supplies the loop bounds, and reading starts at row 2, so row 1 is
                // treated as a header.
                int iRowCnt = ExcelRange.Rows.Count;
                int iColCnt = ExcelRange.Columns.Count;


                DB.fun d = define_db();
                d.excute_query_update_del("delete from excel_log where user_id=" + user_id);
                for (j = 2; j <= iRowCnt; j++)
                {
                    // There are seven slots: 0–5 take up to six columns and 6 holds the user id.
                    // Slots 3 and 4 default to "0", so a three-column sheet stores "0", "0" and ""
                    // in f4–f6.
                    string[] cells = new string[7];
                    cells[3] = "0";
                    cells[4] = "0";
                    cells[6] = user_id;
                    // Columns beyond the sixth are ignored, even though excel_log has f7 and f8.
                    for (i = 1; i <= iColCnt && i <= 6; i++)
                    {
                        Microsoft.Office.Interop.Excel.Range range = ExcelWorksheet.Cells[j, i] as Microsoft.Office.Interop.Excel.Range;

                        // An empty cell becomes ""; any other value is stored as its trimmed
                        // ToString text.
                        string cell_text = (range.Value == null ? "" : range.Value.ToString()).Trim();
                        cells[i - 1] = cell_text;
                    }
                    string sq = "insert into excel_log(f1,f2,f3,f4,f5,f6,user_id) values(@p0,"+
                        "@p1,@p2,@p3,@p4,@p5,@p6::integer)";

                    // A parameterised insert; @p6 is cast to integer in SQL because the user id is
                    // passed as a string.
                    d.excute_query_update_del(sq, cells[0] ?? "", cells[1] ?? "", cells[2] ?? "", cells[3], cells[4], cells[5] ?? "", cells[6]);

                }

                ExcelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                // Quit sits in finally, so Excel is told to exit even when reading throws.
                ex.Quit();
            }

        }
      
    }

    



 



    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        DB.fun d = define_db();
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters.Equals("1"))
            {
                // The function runs with this user's company and user ids. A result of "0" leads
                // to the row count check; any other result shows the grid with cpFailure.
                if (d.excute_query("select validate_excel_account(" + comp_id + "," + user_id + ")").Equals("0"))
                {
                    string error = d.excute_query(" select count(*) from excel_log where user_id=" + Session["user_id"].ToString());
                    // When the result is "0" but no rows are staged, the callback returns with no
                    // redirect and no flag.
                    if (error != "0")
                    {
                        DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_account_tree.aspx");
                    }
                }
                else
                {
                    ASPxGridView1.DataBind();
                    ASPxGridView1.JSProperties["cpFailure"] = true;



                }
            }

        } 
    }

    protected void ASPxButton1_Command(object sender, CommandEventArgs e)
    {
        // A plain redirect to the sample workbook kept in the upload folder.
        Response.Redirect("~/UploadFiles/Account_Sample.xlsx");
    }
}
