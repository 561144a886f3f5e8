/*
 * Renders a user's personal desktop of modules in up to three columns and also answers script
 * requests chosen by the "action" query string. Page_Load sends "getModuleData", "hideModule" and
 * "saveModuleSet" to their handlers, which write a bare result and end the response; any other
 * action, or none, builds the full desktop through initControl and getModuleHTML. Per-user layout
 * lives in COS_DeskSet and COS_DeskUserModule. When a user has no rows there, reads fall back to
 * the UserID 0 settings row and the COS_DeskModule defaults. Writes first copy the enabled
 * defaults into the user's rows so that the following UPDATE has a row to change.
 */
#pragma warning disable 1591

namespace DorraTor.FrameWork.Web {
    
    
    /// <summary>
    /// mydesk 的页
    /// </summary>
    public class mydesk : DorraTor.FrameWork.Web.PageBase, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Tooltip and link texts that getModuleHTML inserts into each module header.
        /// </summary>
        private string zhedie = "折叠";
        
        private string sanye = "上一页";
        
        private string xiaye = "下一页";
        
        private string quanbu = "全部";
        
        private string shezhi = "设置";
        
        private string guanbi = "关闭模块";
        
        /// <summary>
        /// ltModule 控件。
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal ltModule;
        
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected new System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        /// <summary>
        /// Response.End after each handler keeps the normal page markup out of the script reply.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            string action = this.Request.QueryString["action"];
            switch (action) {
                case "getModuleData":
                    getModuleData();
                    this.Response.End();
                    return;
                case "hideModule":
                    hideModule();
                    this.Response.End();
                    return;
                case "saveModuleSet":
                    saveModuleSet();
                    this.Response.End();
                    return;
            }
            initControl();
        }
        
        /// <summary>
        /// A user with no COS_DeskSet row gets the UserID 0 row. A user with no COS_DeskUserModule
        /// rows gets the enabled COS_DeskModule defaults with Place above 0. The ELSE branch
        /// selects *, so COS_DeskModule must supply every column name that getModuleHTML reads.
        /// </summary>
        private void initControl() {
            long userId = DorraTor.EaLogin.EaUser.Instance.UserID;
            QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr);
            string sql = string.Format("IF EXISTS(SELECT 1 FROM COS_DeskSet WHERE UserID={0}) SELECT l,c,r FROM COS_DeskSet WHERE UserID={0} ELSE SELECT l,c,r FROM COS_DeskSet WHERE UserID=0", userId);
            System.Data.DataRow deskSet = db.ExecSqlForDataRow(sql);
            sql = string.Format("IF EXISTS(SELECT 1 FROM COS_DeskUserModule WHERE UserID={0}) SELECT T1.ModuleID,T1.Place,T1.LineCount,T1.ShowType,T2.Title,T2.IsPaging,T2.AllUrl,T2.IsClosing,T2.OtherTitle,T2.OtherUrl,T2.OtherGif,T2.RefreshM,T2.DefaultType FROM COS_DeskUserModule T1 INNER JOIN COS_DeskModule T2 ON UserID={0} AND T1.ModuleID=T2.ModuleID ORDER BY T1.Sort ELSE SELECT * FROM COS_DeskModule WHERE Enabled=1 AND Place>0 ORDER BY Sort", userId);
            System.Data.DataTable modules = db.ExecSqlForTable(sql);
            db.Dispose();
            // Widths are percentages and the right column gets none, so it takes the rest.
            // Example: l=25 and c=50 give left 25%, centre 50%, right about 25%. When c is 0 the
            // centre column is left out, and its Place=2 modules are not shown.
            int leftWidth = System.Convert.ToInt32(deskSet["l"]);
            int centerWidth = System.Convert.ToInt32(deskSet["c"]);
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"100%\"><tbody><tr>");
            html.AppendFormat("<td width=\"{0}%\" valign=\"top\" id=\"col_l\">", leftWidth);
            // Only Place 1, 2 and 3 are rendered, so a row that hideModule set to Place 0 stays in
            // the table but never appears.
            foreach (System.Data.DataRow row in modules.Select("Place=1")) {
                html.Append(getModuleHTML(row));
            }
            html.Append("</td>");
            if (centerWidth > 0) {
                html.AppendFormat("<td width=\"{0}%\" valign=\"top\" style=\"\" id=\"col_c\">", centerWidth);
                foreach (System.Data.DataRow row in modules.Select("Place=2")) {
                    html.Append(getModuleHTML(row));
                }
                html.Append("</td>");
            }
            html.Append("<td valign=\"top\" style=\"padding-right: 10px;\" id=\"col_r\">");
            foreach (System.Data.DataRow row in modules.Select("Place=3")) {
                html.Append(getModuleHTML(row));
            }
            html.Append("</td>");
            html.Append("</tr></tbody></table>");
            ltModule.Text = html.ToString();
        }
        
        /// <summary>
        /// The outer div carries LineCount, RefreshM and DefaultType as the pagesize, refreshm and
        /// curtype attributes for client script. Note the placeholder order: {1} is the collapse
        /// tooltip, while {2} to {4} are the data columns.
        /// </summary>
        private string getModuleHTML(System.Data.DataRow dr) {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.AppendFormat("<div class=\"module\" id=\"module_{0}\" pagesize=\"{2}\" refreshm=\"{3}\" curtype=\"{4}\"><div class=\"head\"><div class=\"moduleHeader\" id=\"module_{0}_head\"><span id=\"img_resize_{0}\" class=\"expand\" onclick=\"resize_module({0});\" title=\"{1}\"></span>",
                dr["ModuleID"], zhedie, dr["LineCount"], dr["RefreshM"], dr["DefaultType"]);
            html.AppendFormat("<span onclick=\"resize_module({0});\" class=\"text\">{1}</span><span class=\"title\"></span>", dr["ModuleID"], dr["Title"]);
            html.AppendFormat("<span class=\"op\" id=\"module_{0}_op\" style=\"display: none;\">", dr["ModuleID"]);
            // Flags are compared as text, so the paging arrows appear only when the value's
            // ToString is exactly "1".
            if (dr["IsPaging"].ToString() == "1") {
                html.AppendFormat("<a class=\"PageLinkDisable\" title=\"{1}\" href=\"javascript:nextPage({0},-1);\"><b>▲</b></a><a title=\"{2}\" href=\"javascript:nextPage({0},1);\"><b>▼</b></a>", dr["ModuleID"], sanye, xiaye);
            }
            // A DBNull column's ToString gives an empty string, so a null OtherUrl skips the icon
            // link just as an empty one does. Both URLs pass through UrlTrans before output.
            if (!string.IsNullOrEmpty(dr["OtherUrl"].ToString())) {
                html.AppendFormat("<a target=\"_blank\" href=\"{0}\" title=\"{2}\"><img src=\"{1}\"></a>",
                    DorraTor.WebAdmin.SystemRootConfig.UrlTrans(dr["OtherUrl"].ToString()),
                    DorraTor.WebAdmin.SystemRootConfig.UrlTrans(dr["OtherGif"].ToString()),
                    dr["OtherTitle"]);
            }
            if (!string.IsNullOrEmpty(dr["AllUrl"].ToString())) {
                html.AppendFormat("<a href=\"{0}\" target=\"_blank\">{1}</a>", DorraTor.WebAdmin.SystemRootConfig.UrlTrans(dr["AllUrl"].ToString()), quanbu);
            }
            // The settings link is always emitted. The close link depends on IsClosing being "1".
            html.AppendFormat("<a class=\"set\" title=\"{1}\" href=\"javascript:config({0});\"></a>", dr["ModuleID"], shezhi);
            if (dr["IsClosing"].ToString() == "1") {
                html.AppendFormat("<a class=\"closex\" title=\"{1}\" href=\"javascript:hide({0});\"></a>", dr["ModuleID"], guanbi);
            }
            html.Append("</span>");
            html.Append("</div></div>");
            // Body content comes from BizMydesk, through getModuleBodyHTML, with the same row.
            html.AppendFormat("<div style=\"\" class=\"module_body\" id=\"module_{0}_body\">{1}</div>", dr["ModuleID"], getModuleBodyHTML(dr));
            html.Append("</div>");
            return html.ToString();
        }
        
        private string getModuleBodyHTML(System.Data.DataRow dr) {
            return DRASANEX.Webs.Lib.BizMydesk.getModuleBodyHTML(dr);
        }
        
        /// <summary>
        /// Convert.ToInt32 turns a missing parameter into 0 and throws on non-numeric text. The
        /// BizMydesk result is written to the response as is.
        /// </summary>
        private void getModuleData() {
            int moduleId = System.Convert.ToInt32(this.Request.QueryString["mid"]);
            int pageSize = System.Convert.ToInt32(this.Request.QueryString["PageSize"]);
            int curPageIndex = System.Convert.ToInt32(this.Request.QueryString["CurPageIndex"]);
            string type = this.Request.QueryString["type"];
            this.Response.Write(DRASANEX.Webs.Lib.BizMydesk.getModuleData(moduleId, pageSize, curPageIndex, type));
        }
        
        private void hideModule() {
            long userId = DorraTor.EaLogin.EaUser.Instance.UserID;
            long moduleId;
            // A missing or non-numeric mid writes "False" and changes nothing.
            if (!long.TryParse(this.Request.QueryString["mid"], out moduleId)) {
                this.Response.Write(false);
                return;
            }
            // The seed copies every enabled module, including ones whose default Place is 0. Those
            // stay hidden because Place 0 is never rendered.
            string sql = string.Format("IF NOT EXISTS(SELECT 1 FROM COS_DeskUserModule WHERE UserID={0}) INSERT INTO COS_DeskUserModule(UserID,ModuleID,Place,LineCount,ShowType,Sort) SELECT {0},ModuleID,Place,LineCount,ShowType,Sort FROM COS_DeskModule WHERE Enabled=1", userId);
            sql += string.Format(";UPDATE COS_DeskUserModule SET Place=0 WHERE UserID={0} AND MOduleID={1}", userId, moduleId);
            bool result = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, sql);
            this.Response.Write(result);
        }
        
        /// <summary>
        /// LineCount, ShowType and ColLeftWidth are each optional. Any that is given must parse as
        /// a long, or the reply is "False" and nothing is run.
        /// </summary>
        private void saveModuleSet() {
            string moduleId = this.Request.QueryString["mid"];
            string lineCount = this.Request.QueryString["LineCount"];
            string showType = this.Request.QueryString["ShowType"];
            string colLeftWidth = this.Request.QueryString["ColLeftWidth"];
            long userId = DorraTor.EaLogin.EaUser.Instance.UserID;
            if (!isEmptyOrNumber(lineCount) || !isEmptyOrNumber(showType) || !isEmptyOrNumber(colLeftWidth)) {
                this.Response.Write(false);
                return;
            }
            string sql = "";
            // Each assignment is added with a leading comma, and Substring(1) later drops the
            // first one. Example: LineCount=5 and ShowType=2 give ",LineCount=5,ShowType=2", which
            // becomes "LineCount=5,ShowType=2".
            if (!string.IsNullOrEmpty(lineCount)) {
                sql = sql + ",LineCount=" + lineCount;
            }
            if (!string.IsNullOrEmpty(showType)) {
                sql = sql + ",ShowType=" + showType;
            }
            // mid is checked only when there is a module update to make. The default-seeding
            // INSERT is then placed in front, so a user without rows gets them before the UPDATE
            // runs.
            if (!string.IsNullOrEmpty(sql)) {
                long parsedModuleId;
                if (!long.TryParse(moduleId, out parsedModuleId)) {
                    this.Response.Write(false);
                    return;
                }
                sql = string.Format("UPDATE COS_DeskUserModule SET " + sql.Substring(1) + " WHERE UserID={0} AND ModuleID={1}", userId, parsedModuleId);
                sql = string.Format("IF NOT EXISTS(SELECT 1 FROM COS_DeskUserModule WHERE UserID={0}) INSERT INTO COS_DeskUserModule(UserID,ModuleID,Place,LineCount,ShowType,Sort) SELECT {0},ModuleID,Place,LineCount,ShowType,Sort FROM COS_DeskModule WHERE Enabled=1", userId) + ";" + sql + ";";
            }
            // A new COS_DeskSet row is inserted with only l set, and the UPDATE that follows sets
            // l in either case. When only ColLeftWidth is given, the command starts directly with
            // this IF. When all three parameters are empty, the command text stays empty.
            if (!string.IsNullOrEmpty(colLeftWidth)) {
                sql += string.Format("IF NOT EXISTS(SELECT 1 FROM COS_DeskSet WHERE UserID={0}) INSERT INTO COS_DeskSet(UserID,l)VALUES({0},{1})", userId, colLeftWidth);
                sql += string.Format(";UPDATE COS_DeskSet SET l={0} WHERE UserID={1}", colLeftWidth, userId);
            }
            bool result = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, sql);
            this.Response.Write(result);
        }
        
        /// <summary>
        /// True for null, for "" and for anything long.TryParse accepts. For example "-3" and " 12
        /// " pass, while "1.5" and "abc" fail.
        /// </summary>
        private static bool isEmptyOrNumber(string value) {
            long number;
            return string.IsNullOrEmpty(value) || long.TryParse(value, out number);
        }
        
        public mydesk() {
        }
    }
}

#pragma warning restore 1591
