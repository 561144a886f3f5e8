/*
 * Shows the class configurations a user group may use for a function. Page_Load checks two
 * purviews and decodes GroupCode and FunctionCode from the query string using the current user's
 * ID. It then binds the configurations named in the zone parameter to the repeater and writes two
 * JavaScript snippets into fields that the page markup reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Xml.Linq;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class PurviewType : PageBase
    {
        protected Repeater typeList;
        protected string GroupCode;
        protected string Names;
        protected string FunctionCode;
        protected string json;
        /// <summary>
        /// Set to 1 when the user holds the manage purview for group use and 0 otherwise, so the
        /// markup can read it as a plain number.
        /// </summary>
        public int IsHaveAdminPurview;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.CheckPurview(PurviewConst.PURVIEW_GROUP_USE_MANAGE))
            {
                SetErrorMsg("您没有访问组可使用权限管理的权限，请联系管理人员开通 *^_^*");
            }

            //判断是否有升级权限
            if (this.CheckPurview(PurviewConst.PURVIEW_GROUP_USE_MANAGE_MANAGE))
            {
                IsHaveAdminPurview = 1;
            }
            else
            {
                IsHaveAdminPurview = 0;
            }
            var userid = EaUser.Instance.UserID.ToString();
            this.GroupCode = this.PTNRequest.GetQueryString("GroupCode");
            // Decoded with the user ID so that the XML lookup below uses the decoded code; the raw
            // value is restored at the end.
            Tools.EncodeOrDecode(false, "gum", ref GroupCode, userid);

            this.FunctionCode = this.PTNRequest.GetQueryString("FunctionCode");
            Tools.EncodeOrDecode(false, "gume", ref FunctionCode, userid);

            List<EnClassConfig> list = new List<EnClassConfig>();
            // Appending "" turns a null parameter into an empty string so Split works. For "a||b"
            // the empty middle item is skipped, and types with no configuration are dropped.
            string zone = this.PTNRequest.GetQueryString("zone") + "";
            foreach (var item in zone.Split('|'))
            {
                if (item.Length > 0)
                {
                    var en = BizClassConfig.GetConfigByType(item);
                    if (en != null)
                    {
                        list.Add(en);
                    }
                }
            }
            this.typeList.DataSource = list;
            this.typeList.DataBind();
            //生成类型描述
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("var Names={};" + Environment.NewLine);
            foreach (var en in list)
            {
                // Each key is prefixed with an underscore, so Type "a" with Name "X" gives
                // Names["_a"]="X";.
                sb.AppendFormat("Names[\"_{0}\"]=\"{1}\";{2}", en.Type, en.Name, Environment.NewLine);
            }
            this.Names = sb.ToString();

            //生成js数据
            string xml = BizGroupFunctionPurview.GetFunctionClassXml(this.GroupCode, this.FunctionCode);
            // Clears the builder so it can be reused for typeData.
            sb.Remove(0, sb.Length);
            sb.Append("var typeData={};" + Environment.NewLine);
            var items = Tools.GetItemsFromXmlString(xml);
            foreach (var item in items)
            {
                sb.AppendFormat("typeData[\"_{0}\"]=\"{1}\";{2}", item.Key, item.Value, Environment.NewLine);
            }
            this.json = sb.ToString();
            // Puts back the query-string values as received, so the markup sees the undecoded
            // codes.
            this.GroupCode = this.PTNRequest.GetQueryString("GroupCode");
            this.FunctionCode = this.PTNRequest.GetQueryString("FunctionCode");
        }
    }
}
