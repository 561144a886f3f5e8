/*
 * Builds a page that lists class configurations chosen by the query string and emits their names
 * and a user's purview data as JavaScript assignments. Page_Load reads and transforms the target
 * user id and code, binds the configs named in the pipe-separated zone to the repeater, then fills
 * the protected strings Names and json, which the markup can write out as script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System.Web.SessionState;
using Partner.Util;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web.Purview
{
    public class PurviewType : PageBase, IRequiresSessionState
    {
        protected Repeater typeList;

        protected long operatingUserIDLong = EaUser.Instance.UserID;

        protected string Names;
        protected string Code;
        protected string UserID_encoded;
        protected string json;
        protected string type;
        protected long UserID;
        protected string IsMenu;
        protected string Disabled;
        public int IsHaveAdminPurview=0;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Stored as 1 or 0 rather than a bool so it can be written straight into page script.
            IsHaveAdminPurview = CheckPurview(PurviewConst.PURVIEW_USER_USE_MANAGE_MANAGE) ? 1 : 0;
            string UserID_tmp = Request.QueryString["UserID"] + "";
            // The raw value goes through Tools.EncodeOrDecode with false and the "uid" key, tied
            // to the operating user's id, before it is parsed.
            Tools.EncodeOrDecode(false, "uid", ref UserID_tmp, operatingUserIDLong.ToString());
            if (!long.TryParse(UserID_tmp, out UserID))
            {
                // Execution continues after the error; TryParse leaves UserID at 0.
                SetErrorMsg("参数错误");
            }
            Disabled = Request.QueryString["Disabled"] == "true" ? "true" : "false";
            Code = this.PTNRequest.GetQueryString("Code");
            Tools.EncodeOrDecode(false, "upm", ref Code, operatingUserIDLong.ToString());
            IsMenu = Request.QueryString["IsMenu"];
            type = Request.QueryString["type"] == "true" ? "true" : "false";
            List<EnClassConfig> list = new List<EnClassConfig>();
            string zone = this.PTNRequest.GetQueryString("zone") + "";
            // For zone "A||B", the empty middle item is skipped, and types with no config are
            // dropped.
            foreach (string typeItem in zone.Split('|'))
            {
                if (typeItem.Length > 0)
                {
                    EnClassConfig entity = BizClassConfig.GetConfigByType(typeItem);
                    if (entity != null)
                        list.Add(entity);
                }
            }
            typeList.DataSource = list;
            typeList.DataBind();

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("var Names={};" + Environment.NewLine);
            foreach (EnClassConfig i in list)
            {
                // Keys get an underscore prefix: type "X" named "Y" becomes Names["_X"]="Y";
                strBuilder.AppendFormat("Names[\"_{0}\"]=\"{1}\";{2}", HttpUtility.JavaScriptStringEncode(i.Type + ""), HttpUtility.JavaScriptStringEncode(i.Name + ""), Environment.NewLine);
            }
            Names = strBuilder.ToString();

            List<string> codeList = BizUserPurview.GetPurviewClassXml(UserID, Code, IsMenu == "true");
            strBuilder.Remove(0, strBuilder.Length);
            foreach (string purview in codeList)
            {
                strBuilder.Append(purview);
            }
            // Joins separately returned XML fragments into one Classes block so a single parse
            // covers them all.
            if (strBuilder.Length > 0) strBuilder.Replace("</Classes><Classes>\n", "");
            string dataxml = strBuilder.ToString();
            strBuilder.Remove(0, strBuilder.Length);
            strBuilder.Append("var typeData={};" + Environment.NewLine);
            Dictionary<string, string> itemList = Tools.GetItemsFromXmlString(dataxml);
            foreach (var item in itemList)
            {
                // Each XML item becomes one entry, keyed like Names with an underscore prefix.
                strBuilder.AppendFormat("typeData[\"_{0}\"]=\"{1}\";{2}", HttpUtility.JavaScriptStringEncode(item.Key + ""), HttpUtility.JavaScriptStringEncode(item.Value + ""), Environment.NewLine);
            }
            json = strBuilder.ToString();

            UserID_encoded = Request.QueryString["userid"] == null ? null : HttpUtility.JavaScriptStringEncode(Request.QueryString["userid"]);
            // Code is replaced with the raw query value, encoded for script, after the purview
            // lookup has already used the transformed value.
            Code = Request.QueryString["code"] == null ? null : HttpUtility.JavaScriptStringEncode(Request.QueryString["code"]);
        }
    }
}
