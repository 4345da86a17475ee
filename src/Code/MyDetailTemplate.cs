using System;
using System.Web.UI;

/// <summary>The detail row of the chart of accounts: the children of the row's account.</summary>
public class MyDetailTemplate : ITemplate
{
    readonly object comp_id;

    public MyDetailTemplate(object comp_id)
    {
        this.comp_id = comp_id;
    }

    public void InstantiateIn(Control container)
    {
        throw new NotImplementedException();
    }
}
