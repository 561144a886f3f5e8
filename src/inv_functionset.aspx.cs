/// <summary>
/// Shows and stores one company's JXC configuration values held in the CO_Config table. Page_Load
/// picks the path from the act query value: "save" writes the posted form fields, and any other
/// value fills the page's inputs and checkboxes. Both paths address rows by Type=2 and the page's
/// CorpID. Save also removes each written key from the company cache, so later reads of that key do
/// not get the old cached value.
/// </summary>
public class inv_functionset : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_ProductTaxRate;
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_SCPrice;
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_LSPrice;
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_PFPrice;
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_HYPrice;
    protected System.Web.UI.HtmlControls.HtmlInputText JXC_ZDPrice;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox JXC_StockByPatch;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox JXC_DirectlySaleOut;
    /// <summary>
    /// Only posted form fields whose names appear here are written; save ignores every other field.
    /// </summary>
    private static readonly string[] ConfigKeys = new string[] { "JXC_StockByPatch", "JXC_ProductTaxRate", "JXC_SCPrice", "JXC_LSPrice", "JXC_PFPrice", "JXC_HYPrice", "JXC_ZDPrice", "JXC_DirectlySaleOut" };
    protected void Page_Load(object sender, System.EventArgs e) {
        string act = base.Request.QueryString["act"];
        if (act == "save") {
            save();
            return;
        }
        init();
    }
    private void init() {
        // The page's inputs keep their defaults for any name with no row.
        System.Data.DataTable table = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT Name,Value FROM CO_Config WHERE Type=2 AND CorpID={0} AND subs='JXC'", base.CorpID));
        System.Data.DataRow row;
        // Making Name the primary key lets Rows.Find look up each setting by name. Setting the key
        // fails if two rows share a Name.
        System.Data.DataColumn[] keys = new System.Data.DataColumn[1];
        keys[0] = table.Columns[0];
        table.PrimaryKey = keys;
        row = table.Rows.Find("JXC_StockByPatch");
        if (row != null) {
            // Checkboxes are checked only when the stored text is exactly "1"; for example, "true"
            // or "0" leaves them unchecked.
            JXC_StockByPatch.Checked = row["Value"].ToString() == "1";
        }
        row = table.Rows.Find("JXC_ProductTaxRate");
        if (row != null) {
            JXC_ProductTaxRate.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_SCPrice");
        if (row != null) {
            JXC_SCPrice.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_LSPrice");
        if (row != null) {
            JXC_LSPrice.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_PFPrice");
        if (row != null) {
            JXC_PFPrice.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_HYPrice");
        if (row != null) {
            JXC_HYPrice.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_ZDPrice");
        if (row != null) {
            JXC_ZDPrice.Value = row["Value"].ToString();
        }
        row = table.Rows.Find("JXC_DirectlySaleOut");
        if (row != null) {
            JXC_DirectlySaleOut.Checked = row["Value"].ToString() == "1";
        }
    }
    private void save() {
        QUALARA.Components.Database.DbOperator dbOperator = QUALARA.Components.Database.DbBridge.GetDbOperator();
        // An unchecked checkbox posts no field, so its key is absent here and its stored value is
        // left unchanged.
        foreach (string key in base.Request.Form.AllKeys) {
            if (System.Array.IndexOf(ConfigKeys, key) < 0) {
                continue;
            }
            // Doubling single quotes keeps a value such as O'Neil inside its quoted SQL literal,
            // so it is stored as O'Neil.
            string name = SqlEscape(key);
            string value = SqlEscape(base.Request.Form[key]);
            // The existence check decides between updating the row and inserting a new one with
            // Type 2 and subs 'JXC'.
            if (dbOperator.CheckExistRecord("CO_Config", string.Format("Type=2 AND Name='{0}' AND CorpID={1}", name, base.CorpID))) {
                dbOperator.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='{2}' WHERE Type=2 AND Name='{0}' AND CorpID={1}", name, base.CorpID, value));
            } else {
                dbOperator.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('{0}','{1}',{2},2,'JXC')", name, value, base.CorpID));
            }
            DorraTor.FrameWork.Utility.CorpCache.Get(base.CorpID).RemoveConfig(key);
        }
        dbOperator.Dispose();
        // The reply body is empty; the caller gets no status text.
        base.Response.Write("");
        base.Response.End();
    }
    private static string SqlEscape(string value) {
        // Null passes through unchanged, so a missing value is formatted into the SQL as an empty
        // string.
        return value == null ? null : value.Replace("'", "''");
    }
}
