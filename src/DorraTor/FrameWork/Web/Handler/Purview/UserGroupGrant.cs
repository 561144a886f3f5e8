/*
 * Saves which menus a user group is granted, from a form post. ProcessRequest turns off caching,
 * passes the request to saveUserGroupGrant by Action and then ends the response.
 * saveUserGroupGrant checks the caller's purview and turns the group code and the comma-separated
 * menu codes back from their encoded form. It applies the new list and then the deleted list
 * through BizUserGroupGrant.Update. Last, it writes an admin log entry naming the group and the
 * menus changed.
 */
using System;
using System.Web.SessionState;
using System.Web;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using DorraTor.FrameWork.Web;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Handler.Purview
{
    /// <summary>
    /// UserGroupGrant 的摘要说明 用户组授权管理
    /// </summary>
    public class UserGroupGrant : WebHandlerBase, System.Web.IHttpHandler
    {
        /// <summary>
        /// 统一ashx处理请求方法
        /// </summary>
        /// <param name="context">上下文</param>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Buffer = true;
            context.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";
            // Only "saveUserGroupGrant" is handled; any other Action value leaves the body empty.
            switch (Action)
            {
                case "saveUserGroupGrant"://保存用户组授权
                    context.Response.Write(saveUserGroupGrant());
                    break;
            }
            // End stops the request right after the result text is written.
            context.Response.End();
        }



        /// <summary>
        /// 保存用户组授权管理
        /// </summary>
        /// <returns></returns>
        public String saveUserGroupGrant()
        {
            String groupCode = this.PTNRequest.GetFormString("GroupCode");
            String newMenuList = this.PTNRequest.GetFormString("newMenuList");
            String delMenuList = this.PTNRequest.GetFormString("delMenuList");
            //要保存授权组的菜单编号
            if (!CheckPurview(PurviewConst.PURVIEW_GROUP_GRANT_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有管理组可授权管理的权限，请联系管理人员开通 *^_^*");    
            }
            // groupCode is transformed in place by Tools.EncodeOrDecode with flag false and key
            // "gpm", the same key the menu codes use below.
            Tools.EncodeOrDecode(false, "gpm", ref groupCode);

            // The group code must be non-empty and have a length that is a multiple of 3: "001002"
            // (6) passes, "0010" (4) does not.
            if (String.IsNullOrEmpty(groupCode)
                || groupCode.Length % 3 != 0) SetErrorMsg("组号参数不正确");

            String msgStr = "";

            // An empty list skips both its Update call and its part of the message.
            if (!String.IsNullOrEmpty(newMenuList))
            {
                // Each comma-separated item is decoded on its own, so "a,b" yields two decoded
                // menu codes.
                String[] menuList = newMenuList.Split(',');
                for (int i = 0, count = menuList.Length; i < count; i++)
                {
                    menuList[i] = Tools.Decode(menuList[i], "gpm");
                }

                // true is passed for the new list and false for the deleted list, so additions are
                // applied before removals.
                BizUserGroupGrant.Update(groupCode, menuList, true);
                msgStr = msgStr + "新增加的菜单/系统有：" + Tools.GetMenuNameByMenuCodeList(menuList);
                
            }

            if (!String.IsNullOrEmpty(delMenuList))
            {
                String[] menuList = delMenuList.Split(',');
                for (int i = 0, count = menuList.Length; i < count; i++)
                {
                    menuList[i] = Tools.Decode(menuList[i], "gpm");
                }

                BizUserGroupGrant.Update(groupCode, menuList, false);
                msgStr = msgStr + "被删除的菜单/系统有：" + Tools.GetMenuNameByMenuCodeList(menuList);
            }


            String logMessage = String.Empty;

            String operatorName = EaUser.Instance.UserName;
            // The group is looked up by the decoded code so that the log can show its name beside
            // the code.
            EnUserGroup userGroup = BizUserGroup.GetEntryByGroupCode(groupCode);
            String groupName = userGroup.GroupName;
            logMessage = String.Format("对角色组《{0}({1})》授权权限成功！其中 " + msgStr, groupName, groupCode);

            Log.Instance.Add(Log.LogType.ADMIN, PurviewConst.PURVIEW_GROUP_GRANT_MANAGE_MANAGE, logMessage);
            // The fixed success text is returned whenever the method gets this far.
            return "操作成功";
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
