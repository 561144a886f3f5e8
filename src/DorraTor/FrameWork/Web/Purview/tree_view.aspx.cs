/*
 * Builds JavaScript that fills a WebFXTreeItem tree with the options of one configured class type,
 * keeping only the options chosen by the posted id list. Page_Load reads the form and loads the
 * options into dict, keyed by value. It marks the chosen entries by adding FlagMatch to their
 * Standby field: SignUpRiverTree marks a code and its ancestors, and SignLowerRiverTree marks
 * every code starting with a prefix. WriteTree then turns each marked entry into script lines,
 * which are joined into the tree field. dict must be filled before either marking method runs.
 */
namespace DorraTor.FrameWork.Web.Purview
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Text;

    using Business;

    using Entity;

    #endregion

    /// <summary>
    /// The tree view.
    /// </summary>
    public class Tree_View : PageBase
    {
        #region Constants

        /// <summary>
        /// The match flag.
        /// </summary>
        private const int FlagMatch = 512;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the profile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The cast throws if the configured profile is not a DefaultProfile, and the new
                // modifier hides the base page's Profile.
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        /// <summary>
        /// Gets the application instance.
        /// </summary>
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The page_ load.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void Page_Load(object sender, EventArgs e)
        {
            id = Request.Form["id"];
            // Concatenating with an empty string turns a missing field into an empty string, so
            // the default below applies.
            this.Type = string.Concat(Request.Form["Type"], "");
            if (string.IsNullOrEmpty(Type))
                Type = "1";
            // Any value other than the exact text true becomes false.
            Disabled = Request.Form["Disabled"] == "true" ? "true" : "false";
            CallBackFunctionName = Request.Form["CallBackFunctionName"];
            var parentValue = string.Concat(Request.Form["ParentValue"], "");

            var kind = BizClassConfig.GetConfigByType(Type);
            // An unknown type returns early, leaving tree null and writing no script.
            if (kind == null)
                return;
            name = kind.Name;
            var sb = new StringBuilder();
            var list = BizOption.GetOptionList(kind, parentValue);
            dict = new Dictionary<string, EnOption>();
            // Add throws on a duplicate option value, so values must be unique within the list.
            foreach (var item in list)
                dict.Add(item.Value, item);
            if (string.IsNullOrEmpty(id))
            {
                tree = "";
            }
            else if (("," + id + ",").IndexOf(",*,") != -1)
            {
                // A * element anywhere in the comma list selects every option.
                foreach (var pair in dict)
                    dict[pair.Key].Standby += FlagMatch;
            }
            else
            {
                var ids = id.Split(',');
                foreach (var i in ids)
                {
                    // A code ending in |1 selects its subtree as well as its ancestors, while a
                    // plain code selects only itself and its ancestors; for example, if 0102's
                    // parent is 01, then 0102|1 marks 01, 0102 and every code beginning with 0102.
                    if (i.EndsWith("|1"))
                    {
                        var ii = i.Replace("|1", "");
                        this.SignUpRiverTree(ii);
                        this.SignLowerRiverTree(ii);
                    }
                    else
                    {
                        this.SignUpRiverTree(i);
                    }
                }
            }
            foreach (var pair in dict)
            {
                // Only marked entries are emitted, in dict's enumeration order, and a child's
                // script refers to its parent's variable, so the parent's line must already have
                // been written.
                if ((pair.Value.Standby & FlagMatch) == FlagMatch)
                    WriteTree(sb, pair.Value);
            }
            // This overwrites the empty string set above, so tree is empty only when no entry is
            // marked.
            tree = sb.ToString();
        }

        /// <summary>
        /// 树状写入
        /// </summary>
        /// <param name="sb">
        /// The s b.
        /// </param>
        /// <param name="entry">
        /// The entry.
        /// </param>
        private void WriteTree(StringBuilder sb, EnOption entry)
        {
            // An entry whose parent is empty or 0 attaches to the root tree object, and any other
            // attaches to ti plus its parent value; for example, Value 0102 with parent 01 yields
            // var ti0102 = ... followed by ti01.add(ti0102). Text is escaped for a JavaScript
            // string, and the value is inserted as it is.
            if (entry.ParentValue == "" || entry.ParentValue == "0")
                sb.AppendFormat("var ti{1} = new WebFXTreeItem('{0}','','','','','','{1}');" + "" +
                                "tree.add(ti{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(entry.Text), entry.Value, Environment.NewLine, 0);
            else
                sb.AppendFormat(
                    "var ti{1} = new WebFXTreeItem('{0}','','','','','','{1}');{3}" + "" + ".add(ti{1});{2}", 
                    System.Web.HttpUtility.JavaScriptStringEncode(entry.Text), entry.Value, Environment.NewLine, "ti" + entry.ParentValue, 0);
        }

        /// <summary>
        /// 上溯标记
        /// </summary>
        /// <param name="code">
        /// The code.
        /// </param>
        private void SignUpRiverTree(string code)
        {
            if (dict.ContainsKey(code))
            {
                var entity = dict[code];
                // The check keeps the flag from being added twice.
                if ((entity.Standby & FlagMatch) != FlagMatch)
                    entity.Standby += FlagMatch;
                // Recursion stops at a parent code not present in dict, such as a root parent
                // value of 0.
                if (!string.IsNullOrEmpty(entity.ParentValue))
                    this.SignUpRiverTree(entity.ParentValue);
            }
        }

        /// <summary>
        /// 下溯标记
        /// </summary>
        /// <param name="code">
        /// The code.
        /// </param>
        private void SignLowerRiverTree(string code)
        {
            foreach (var pair in dict)
            {
                // Descendants are found by prefix alone, so code 01 matches itself and also 011.
                if (pair.Key.StartsWith(code))
                {
                    if ((pair.Value.Standby & FlagMatch) != FlagMatch)
                        dict[pair.Key].Standby += FlagMatch;
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// The tree.
        /// </summary>
        protected string tree;

        /// <summary>
        /// The name.
        /// </summary>
        protected string name;

        /// <summary>
        /// The id.
        /// </summary>
        protected string id;

        /// <summary>
        /// The disabled.
        /// </summary>
        protected string Disabled;

        /// <summary>
        /// The call back function name.
        /// </summary>
        protected string CallBackFunctionName;

        /// <summary>
        /// The type.
        /// </summary>
        protected string Type;

        #endregion

        /// <summary>
        /// Options for the current request, keyed by value; set in Page_Load and read by both
        /// marking methods.
        /// </summary>
        private Dictionary<string, EnOption> dict;
    }
}
