/*
 * Supplies fixed Arabic captions for the totals of a bill (total, tax, discount, other costs and
 * net), each one a constant string.
 */
namespace Resources
{
    /// <summary>The application's global resource strings (App_GlobalResources/Resource).</summary>
    public static class Resource
    {
        public static string total { get { return "الإجمالي"; } }
        public static string tax { get { return "الضريبة"; } }
        public static string discount { get { return "الخصم"; } }
        public static string other_cost { get { return "تكاليف أخرى"; } }
        public static string net { get { return "الصافي"; } }
    }
}
