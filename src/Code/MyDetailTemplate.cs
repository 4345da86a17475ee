using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using DevExpress.Web;

/// <summary>The detail row of the chart of accounts: a grid of the row's children, each with its own detail row.</summary>
public class MyDetailTemplate : ITemplate
{
    readonly object comp_id;

    public MyDetailTemplate(object comp_id)
    {
        this.comp_id = comp_id;
    }

    public void InstantiateIn(Control container)
    {
        int parent_id = Convert.ToInt32(((GridViewDetailRowTemplateContainer)container).KeyValue);
        ASPxGridView grid = new ASPxGridView { ID = "detail_grid", KeyFieldName = "acc_id", DataSource = userControls_account_tree.GetData(parent_id, comp_id) };
        string[,] columns = { { "acc_id", "الرقم" }, { "acc_name", "اسم الحساب" }, { "acc_type", "النوع" }, { "acc_parent", "الحساب الرئيسي" }, { "phone", "الجوال" }, { "email", "البريد" } };
        for (int i = 0; i < columns.GetLength(0); i++)
            grid.Columns.Add(new GridViewDataTextColumn { FieldName = columns[i, 0], Caption = columns[i, 1] });
        grid.Templates.DetailRow = new MyDetailTemplate(comp_id);
        // The accounts that have children, as the chart's own DataBinding left them in the session.
        grid.DetailRowGetButtonVisibility += (sender, e) =>
        {
            ArrayList parents = HttpContext.Current.Session["SelectResult"] as ArrayList;
            if (parents == null || !parents.Contains(e.KeyValue))
                e.ButtonState = GridViewDetailRowButtonState.Hidden;
        };
        container.Controls.Add(grid);
    }
}
