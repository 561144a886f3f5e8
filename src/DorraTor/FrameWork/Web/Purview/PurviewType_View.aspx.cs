/*
 * Builds two JavaScript snippets from query-string input: one maps each requested zone type to its
 * configured name, and the other maps keys to values read from a function XML string. The "action"
 * parameter picks where that XML comes from: group purview when it equals "Group", otherwise user
 * purview. Page_Load drives everything, and the helpers set the Code and UserID fields as a side
 * effect.
 */
using System;
using Partner.Util;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System.Text;
using System.Web.Profile;
using System.Web;
using System.Collections.Generic;

namespace DorraTor.FrameWork.Web.Purview
{
    public class PurviewType_View : DorraTor.FrameWork.Web.PageBase
    {
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }
        protected HttpApplication ApplicationInstance
        {
            get
            {
                return Context.ApplicationInstance;
            }
        }
        protected string Names;
        protected string Code;
        protected string json;
        protected string type;
        protected long UserID;
        protected void Page_Load(object sender, EventArgs e)
        {
            List<EnClassConfig> enConlist = new List<EnClassConfig>();
            // Appending "" turns a missing value into an empty string so Split can run; "A||B"
            // yields "A", "", "B", and the empty piece is skipped below.
            string zone = this.PTNRequest.GetQueryString("zone") + "";
            foreach (var item in zone.Split(new char[] { '|' }))
            {
                if (item.Length > 0)
                {
                    var cfg = BizClassConfig.GetConfigByType(item);
                    if (cfg != null)
                    {
                        enConlist.Add(cfg);
                    }
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("var Names={};" + Environment.NewLine);
            foreach (var item in enConlist)
            {
                // Keys get an underscore prefix, so type X named Y becomes Names["_X"]="Y".
                sb.AppendFormat("Names[\"_{0}\"]=\"{1}\";{2}", item.Type, item.Name, Environment.NewLine);
            }
            Names = sb.ToString();

            string functionXml = this.PTNRequest.GetQueryString("action") == "Group" ? GetGroupFunctionXml() : GetUserFunctionXml();
            // The same builder is reused, so it is cleared first or typeData would be appended
            // after the Names script.
            sb.Remove(0, sb.Length);
            sb.Append("var typeData={};" + Environment.NewLine);
            var items = Tools.GetItemsFromXmlString(functionXml);
            foreach (var item in items)
            {
                sb.AppendFormat("typeData[\"_{0}\"]=\"{1}\";{2}", item.Key, item.Value, Environment.NewLine);
            }
            json = sb.ToString();
        }

        private string GetUserFunctionXml()
        {
            StringBuilder sb = new StringBuilder();
            string id = Request.QueryString["UserID"] + "";
            // When parsing fails, TryParse sets UserID to 0 before the error message is set.
            if (!Int64.TryParse(id, out UserID))
            {
                SetErrorMsg("参数错误");
            }
            this.Code = this.PTNRequest.GetQueryString("Code");
            List<string> PurviewCodeList = BizUserPurview.GetPurviewClassXml(UserID, Code, false);
            sb.Remove(0, sb.Length);
            foreach (var item in PurviewCodeList)
            {
                sb.Append(item);
            }
            if (sb.Length > 0)
            {
                // Removes the boundary text between consecutive fragments, but only when it
                // appears exactly with the trailing newline.
                sb.Replace("</Classes><Classes>\n", "");
            }
            return sb.ToString();
        }

        private string GetGroupFunctionXml()
        {
            this.Code = this.PTNRequest.GetQueryString("Code");
            string groupCode = this.PTNRequest.GetQueryString("groupCode");
            return DorraTor.FrameWork.Business.BizGroupFunctionPurview.GetFunctionClassXml(groupCode, Code);
        }
    }
}
