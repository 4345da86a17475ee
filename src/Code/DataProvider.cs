using System.Collections;
using System.Data;

/// <summary>Look-up lists for the editors' page methods.</summary>
public static class DataProvider
{
    /// <summary>The units of an item (id, name and value in base units), base unit first.</summary>
    public static IEnumerable GetUnits(int item_id)
    {
        DataTable dt = mohaseb.ControlBase.define_db2().Get_Data(
            "select b.id,b.name,a.u_val::float8 u_val from unit_item a,units b where a.unit_id=b.id and a.item_id=@p0 order by a.u_val,b.id", item_id);
        ArrayList units = new ArrayList();
        if (dt != null)
            foreach (DataRow row in dt.Rows)
                units.Add(new { id = row["id"], name = row["name"], u_val = row["u_val"] });
        return units;
    }
}
