/*
 * Handles the admin requests that add, change and delete three levels of menu items: menus,
 * last-level menus and functions. It also reports whether a system's menu is loaded dynamically.
 * ProcessRequest sends each Action value to one method, and most of those methods follow the same
 * order: a general permission check, checks on the lengths and number formats of the query fields,
 * a scoped permission check on the parent code through Tools.CheckPurviewType, and then a call
 * into the matching Biz class. Codes are built from three-character segments, and a parent code
 * becomes the prefix of a child's full code. Each method writes its result as plain text, and a
 * successful change also adds a Warning entry to the log.
 */
using System;
using System.Web;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.ClassLib;
using Partner.Util;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Handler.SystemMenu
{
    /// <summary>
    /// Summary description for Handler
    /// </summary>
    public class Handler : WebHandlerBase, IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            // Results are short text messages that the calling script reads directly.
            context.Response.ContentType = "text/plain";
            // An Action that matches no case, or is missing, goes to the default case and produces
            // an empty response.
            switch (Action)
            {
                case "add":
                    doMenu(context, true);
                    break;
                case "modi":
                    doMenu(context, false);
                    break;
                case "delMenu":
                    delMenu(context);
                    break;
                case "addLastMenu":
                    doLastMenu(context, true);
                    break;
                case "modiLastMenu":
                    doLastMenu(context, false);
                    break;
                case "delLastMenu":
                    delLastMenu(context);
                    break;

                // The add and modify actions share one method each, and the bool chooses the Add
                // or the Update branch.
                case "addFunction"://添加功能
                    doFunction(context, true);
                    break;
                case "modiFunction"://修改功能
                    doFunction(context, false);
                    break;
                case "delFunction":
                   delFunction(context);
                    break;
                case "IsDynamicLoadMenu"://判断 系统菜单是否是动态加载

                    context.Response.Write(IsDynamicLoadMenu(context));
                    break;

                default:
                    break;
            }

        }

        

        /// <summary>
        /// 判断 系统菜单是否是动态加载
        /// </summary>
        /// <param name="context"></param>
        public string IsDynamicLoadMenu(HttpContext context)
        {


            // SysCode is read straight from the query string; a code that matches no menu gives an
            // empty string instead of a True/False value.
            string msyscode = context.Request.QueryString["SysCode"];

            EnSystemMenu entity = BizSystemMenu.GetEntryByMenuCode(msyscode);

         

            if (entity != null)
            {
                // The answer is the IsLoading value turned into text, so the caller compares
                // strings.
                return entity.IsLoading.ToString();
            }
            else
            {
                return "";
            }
        }

        public void delFunction(HttpContext context)
        {
            HttpResponse response = context.Response;
            // SetErrorMsg from the base class is called here before any input is read.
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有删除功能的权限，请联系管理人员开通 *^_^*");
            }
            string autocode = PTNRequest.GetQueryString("id");


            // The id must be an integer string before Convert.ToInt32 is used later, so a
            // non-numeric id is turned away here instead of causing an exception.
            if (!StringHelper.IsInteger(autocode))
            {
                response.Write("ID参数错误");
                return;
            }

            string parentCode = PTNRequest.GetQueryString("ParentCode");
            // ParentCode arrives encoded and is decoded in place, so every later check sees the
            // real code.
            Tools.EncodeOrDecode(false, "+f", ref parentCode);//解密成真实的

            // An empty code passes this multiple-of-three test, but the next check still rejects
            // it because it is shorter than 9.
            if ((parentCode.Length % 3 != 0) && (parentCode != ""))
            {
                response.Write("父系菜单编号位数必须是3位的倍数");
                return;
            }

            // Functions sit under codes of at least three segments, for example 001002003; a
            // six-character code such as 001002 is rejected.
            if (parentCode.Length < 9)
            {
                response.Write("父系菜单编号位数至少要有9位");
                return;
            }

            // The scope check runs on the parent code the client sent and, further down, on the
            // parent stored with the function, so both places must be within the user's rights.
            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, parentCode, "SubSystems"))
            {
                response.Write("权限不足");
                return;
            }

            EnSystemFunction entity = BizSystemFunction.GetEntry(Convert.ToInt32(autocode));

            if (entity != null && !Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, entity.ParentCode, "SubSystems"))
            {
                response.Write("权限不足");
                return;
            }

            // A missing row still ends in the success message, but nothing is deleted and nothing
            // is logged.
            if (entity != null)
            {
                // The row is fetched before it is deleted, so its name and code can still be
                // written to the log.
                BizSystemFunction.Delete(int.Parse(autocode));
                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("删除功能《{0}({1})》", entity.FunctionName, entity.FunctionCode));
            }
            response.Write("操作成功");
        }

        public void doFunction(HttpContext context, bool flag)
        {

            HttpResponse response = context.Response;
            HttpRequest request = context.Request;
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有配置管理功能的权限，请联系管理人员开通 *^_^*");
            }

            // FunctionCode must be exactly one three-character segment; the full function code is
            // formed later as ParentCode plus this value.
            string functionCode = PTNRequest.GetQueryString("FunctionCode").ToString();

            //编码处理
            string isCheckFunction = PTNRequest.GetQueryString("CheckFunctionCode") == "true" ? "true" : "false";
            // CheckFunctionCode is reduced to true or false, but it is not passed on to the entity
            // or the business call.
            if (functionCode.Length != 3)
            {
                response.Write("功能编号位数必须是3位");
                return;
            }

            string parentCode = PTNRequest.GetQueryString("ParentCode");
            Tools.EncodeOrDecode(false, "+f", ref parentCode);//解密成真实的

            if ((parentCode.Length % 3 != 0) && (parentCode != ""))
            {
                response.Write("父系菜单编号位数必须是3位的倍数");
                return;
            }

            // The same nine-character minimum as in delFunction applies, so functions can only
            // hang under deep menus.
            if (parentCode.Length < 9)
            {
                response.Write("父系菜单编号位数至少9位才允许添加功能");
                return;
            }

            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, parentCode, "SubSystems"))
            {
                response.Write("权限不足");
                return;
            }

            string orderNum = PTNRequest.GetQueryString("OrderNum");

            // OrderNum is checked as an integer here because int.Parse is called on it when the
            // entity is built.
            if (!StringHelper.IsInteger(orderNum))
            {
                response.Write("排序号必须为整数");
                return;
            }

            string functionName = PTNRequest.GetQueryString("FunctionName");

            // Unlike the tip and zone fields, the function name is stored without FilterSql.
            if (functionName == "" || functionName == null)
            {
                response.Write("功能名称不能为空");
                return;
            }

            EnSystemFunction entity = new EnSystemFunction();
            entity.FunctionCode = functionCode;
            entity.FunctionName = functionName;
            entity.FunctionTip = StringHelper.FilterSql(PTNRequest.GetQueryString("FunctionTip"));
            entity.TypeSelectionZone = StringHelper.FilterSql(PTNRequest.GetQueryString("zone"));
            entity.OrderNum = int.Parse(orderNum);
            entity.ParentCode = parentCode;

            if (flag)
            {
                // Add reports what happened through its return value: 0 and the negative codes
                // below each mean a specific rejection. Any other value, for example 57, counts as
                // success and is sent back after the underscore as 操作成功_57.
                int ret = BizSystemFunction.Add(entity);

                if (ret == 0)
                {
                    response.Write("操作失败");
                    return;
                }
                else if (ret == -1)
                {
                    response.Write("功能编号已经被使用");
                    return;
                }
                else if (ret == -2)
                {
                    response.Write("父系菜单编号并不存在");
                    return;
                }
                else if (ret == -3)
                {
                    response.Write("FunctionCode和末级菜单表里的菜单号重复");
                    return;
                }
                else if (ret == -4)
                {
                    response.Write("FunctionCode和菜单表里的菜单号重复");
                    return;
                }
                else if (ret == -5)
                {
                    response.Write("9位以内的菜单号不允许添加功能");
                    return;
                }


                // The log records the full code as ParentCode plus FunctionCode, for example
                // 001002003 plus 004.
                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("添加功能《{0}({1})》", functionName, (entity.ParentCode + functionCode)));


                response.Write("操作成功_" + ret);
            }
            else
            {
                // Unlike the menu branches, the function id is read as it is, with no decoding.
                string autocode = PTNRequest.GetQueryString("id");


                if (!StringHelper.IsInteger(autocode))
                {
                    response.Write("ID参数错误");
                    return;
                }
                EnSystemFunction oldEntity = BizSystemFunction.GetEntry(int.Parse(autocode));
                // The scope check against the stored parent only runs when a row with that id
                // exists.
                if (oldEntity != null && !Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, oldEntity.ParentCode, "SubSystems"))
                {
                    response.Write("权限不足");
                    return;
                }
                entity.AutoCode = int.Parse(autocode);
                // Update's result is not checked, so this branch always reports success once the
                // checks above pass.
                BizSystemFunction.Update(entity);

                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("修改功能《{0}({1})》信息", functionName, (entity.ParentCode + functionCode)));

                response.Write("操作成功");

            }
        }

        public void doLastMenu(HttpContext context, bool flag)
        {
            HttpResponse response = context.Response;
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有管理末级菜单的权限，请联系管理人员开通 *^_^*");
            }
            // A last-level menu code is one three-character segment, like a function code.
            string menuCode = PTNRequest.GetQueryString("MenuCode");

            if (string.IsNullOrEmpty(menuCode) || (menuCode.Length != 3))
            {
                response.Write("菜单编号位数必须是3位");
                return;
            }

            string parentCode = PTNRequest.GetQueryString("ParentCode");

            // ParentCode is decoded only when adding; on modify it is used as it was sent.
            if (flag)
            {
                Tools.EncodeOrDecode(false, "+ml", ref parentCode);
            }

            if ((parentCode.Length % 3 != 0) && (parentCode != ""))
            {
                response.Write("父系菜单编号位数必须是3位的倍数 或者 为空");
                return;
            }

            // Last-level menus need a parent of at least two segments, such as 001002, so a
            // top-level parent or an empty code is rejected.
            if (parentCode.Length < 6)
            {
                response.Write("父系菜单编号位数至少6位");
                return;
            }

            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, parentCode, "SubSystems"))
            {
                response.Write("权限不足");
                return;
            }

            string orderNum = PTNRequest.GetQueryString("OrderNum");

            if (!StringHelper.IsInteger(orderNum))
            {
                response.Write("排序号必须为整数");
                return;
            }

            string type = PTNRequest.GetQueryString("type");

            if (!StringHelper.IsInteger(type))
            {
                response.Write("类型必须为整数");
                return;
            }
            // These optional flags fall back to defaults when missing or not an integer: CanDel 0,
            // IsOpen 1, CanAgent 0, Deving 0.
            string canDel = PTNRequest.GetQueryString("CanDel");

            if (!StringHelper.IsInteger(canDel))
            {
                canDel = "0";
            }

            string isOpen = PTNRequest.GetQueryString("IsOpen");

            if (!StringHelper.IsInteger(isOpen))
            {
                isOpen = "1";
            }
            string canAgent = PTNRequest.GetQueryString("CanAgent");

            if (!StringHelper.IsInteger(canAgent))
            {
                canAgent = "0";
            }

            string deving = PTNRequest.GetQueryString("Deving");

            if (!StringHelper.IsInteger(deving))
            {
                deving = "0";
            }

            string relateCode = PTNRequest.GetQueryString("RelateCode");

            // RelateCode may be empty; if it is given, it must be a multiple of three and must
            // name an existing last-level menu.
            if ((relateCode.Length % 3 != 0) && (relateCode != ""))
            {
                response.Write("关联菜单编号位数必须是3位的倍数 或者 为空");
                return;
            }

            if (!string.IsNullOrEmpty(relateCode))
            {
                if (BizSystemMenuLast.GetEntryByMenuCode(relateCode) == null)
                {
                    response.Write("关联菜单编号必须是末级菜单");
                    return;
                }
            }

            EnSystemMenu parent = BizSystemMenu.GetEntryByMenuCode(parentCode);

            // The parent is loaded here because a missing parent is rejected, and because its Type
            // is copied to the new entry below.
            if (parent == null)
            {
                response.Write("父系菜单不存在");
                return;
            }
            EnSystemMenuLast entity = new EnSystemMenuLast();

            entity.CanDel = int.Parse(canDel);
            entity.LinkUrl = StringHelper.FilterSql(PTNRequest.GetQueryString("LinkUrl"));
            entity.MenuName = StringHelper.FilterSql(PTNRequest.GetQueryString("MenuName"));
            entity.MenuCode = StringHelper.FilterSql(menuCode);
            entity.ParentCode = StringHelper.FilterSql(parentCode);
            entity.OrderNum = int.Parse(orderNum);
            entity.Type = int.Parse(type);

            // Only type 9 keeps the value sent in the request; any other type is replaced by the
            // parent's Type.
            if (type != "9")//如果类型不是功能，那么以父级为主
            {
                entity.Type = parent.Type;
            }
            entity.MenuTip = StringHelper.FilterSql(PTNRequest.GetQueryString("MenuTip"));
            entity.CanAgent = int.Parse(canAgent);
            entity.IsOpen = int.Parse(isOpen);
            entity.RelateCode = relateCode;
            entity.Deving = int.Parse(deving);
            if (flag)
            {
                // Add signals failures with 0 and -1 to -4, and each code gets its own message;
                // any other value counts as success.
                int ret = BizSystemMenuLast.Add(entity);
                if (ret == 0)
                {
                    response.Write("操作失败");
                    return;
                }
                else if (ret == -1)
                {
                    response.Write("菜单编号已经被使用");
                    return;
                }
                else if (ret == -2)
                {
                    response.Write("在主菜单表里有重复的菜单");
                    return;
                }
                else if (ret == -3)
                {
                    response.Write("不存在父系菜单");
                    return;
                }
                else if (ret == -4)
                {
                    response.Write("父系菜单不能在6位以内");
                    return;
                }

                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("添加末级菜单《{0}({1})》", entity.MenuName, (entity.ParentCode + entity.MenuCode)));

                response.Write("操作成功");
            }
            else
            {
                string autocode = PTNRequest.GetQueryString("id");

                // On modify, the id arrives encoded and must be decoded before the integer check.
                Tools.EncodeOrDecode(false, "*ml", ref autocode);

                if (!StringHelper.IsInteger(autocode))
                {
                    response.Write("ID参数错误");
                    return;
                }

                entity.AutoCode = int.Parse(autocode);
                // Update's return value is not checked, so once the id is valid the response is
                // always the success message.
                BizSystemMenuLast.Update(entity);
                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("修改末级菜单《{0}({1})》", entity.MenuName, (entity.ParentCode + entity.MenuCode)));
                response.Write("操作成功");
            }
        }

        public void delMenu(HttpContext context)
        {
            HttpResponse response = context.Response;
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("0$您没有删除菜单的权限，请联系管理人员开通 *^_^*");
            }
            // Delete requests read MenuCode from the posted form, while add and modify read their
            // fields from the query string.
            string menucode = PTNRequest.GetFormString("MenuCode");

            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, menucode, "SubSystems"))
            {
                response.Write("0$权限不足");
                return;
            }

            // The entity is read before Del removes it so its name can be logged; the success case
            // uses it, and each other case leaves it untouched.
            EnSystemMenu entity = BizSystemMenu.GetEntryByMenuCode(menucode);

            int edel = BizSystemMenu.Del(menucode);

            string q = string.Empty;//输出编码
            // Del reports 1 for deleted, 0 for failed and 9 for missing or invalid; any other
            // value gets an empty message.
            switch (edel)
            {
                case 0:
                    q = "删除失败！";
                    break;
                case 1:                  
                    q = "删除成功..";
                    Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("删除菜单《{0}({1})》", entity.MenuName, menucode));
                    break;
                case 9:
                    q = "记录不存在或已经删除！";  //这里含有请求不合格的
                    break;
            }

            // The reply has the form code$message, for example 1$ followed by the deleted text, so
            // the script can split on the dollar sign.
            response.Write(edel + "$" + q);
        }

        public void delLastMenu(HttpContext context)
        {
            HttpResponse response = context.Response;
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("0$您没有删除菜单的权限，请联系管理人员开通 *^_^*");
            }
            string menucode = PTNRequest.GetFormString("MenuCode");

            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, menucode, "SubSystems"))
            {
                response.Write("0$权限不足");
                return;
            }

            // This mirrors delMenu but works on the last-level menu table, and the reply uses the
            // same code$message form.
            EnSystemMenuLast entity = BizSystemMenuLast.GetEntryByMenuCode(menucode);
            int edel = BizSystemMenuLast.Del(menucode);

            string q = string.Empty;//输出编码
            switch (edel)
            {
                case 0:

                    q = "删除失败！";
                    break;
                case 1:

                    q = "删除成功..";
                    Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("删除末级菜单《{0}({1})》", entity.MenuName, menucode));
                    break;
                case 9:
                    q = "记录不存在或已经删除！";  //这里含有请求不合格的
                    break;
            }

            response.Write(edel + "$" + q);
        }


        public void doMenu(HttpContext context, bool flag)
        {
            HttpResponse response = context.Response;
            HttpRequest request = context.Request;
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有管理菜单的权限，请联系管理人员开通 *^_^*");
            }

            //编码处理
            string menuCode = PTNRequest.GetQueryString("MenuCode");

            // A menu code is always one three-character segment, both for top-level menus and for
            // submenus.
            if (string.IsNullOrEmpty(menuCode) || (menuCode.Length != 3))
            {
                response.Write("菜单编号位数必须是3位");
                return;
            }

            string parentCode = PTNRequest.GetQueryString("ParentCode");

            if (flag)
            {
                // ParentCode is decoded only when adding; on modify the value is used as it was
                // sent.
                Tools.EncodeOrDecode(false, "+m", ref parentCode);//解密成真实的
            }

            // An empty ParentCode is allowed here and means a top-level menu.
            if ((parentCode.Length % 3 != 0) && (parentCode != ""))
            {
                response.Write("父系菜单编号位数必须是3位的倍数 或者 为空");
                return;
            }
            // For a top-level menu there is no parent, so the scope check is run on the menu's own
            // code instead.
            if (!Tools.CheckPurviewType(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, (parentCode == "" ? menuCode : parentCode), "SubSystems"))
            {
                response.Write("权限不足");
                return;
            }

            string orderNum = PTNRequest.GetQueryString("OrderNum");
            
            if (!StringHelper.IsInteger(orderNum))
            {
                response.Write("排序号必须为整数");
                return;
            }

            string type = PTNRequest.GetQueryString("type");

            // Unlike doLastMenu, a missing or non-numeric type here falls back to 0 instead of
            // being rejected.
            if (!StringHelper.IsInteger(type))
            {
                type = "0";
            }

            string canDel = PTNRequest.GetQueryString("CanDel");

            if (!StringHelper.IsInteger(canDel))
            {
                canDel = "0";
            }

            string deving = PTNRequest.GetQueryString("Deving");

            if (!StringHelper.IsInteger(deving))
            {
                deving = "0";
            }

            EnSystemMenu entity = new EnSystemMenu();
            entity.CanDel = int.Parse(canDel);
            entity.LinkUrl = StringHelper.FilterSql(PTNRequest.GetQueryString("LinkUrl"));
            entity.MenuName = StringHelper.FilterSql(PTNRequest.GetQueryString("MenuName"));
            entity.MenuCode = StringHelper.FilterSql(menuCode);
            entity.ParentCode = StringHelper.FilterSql(parentCode);
            entity.OrderNum = int.Parse(orderNum);
            entity.Type = int.Parse(type);
            entity.MenuTip = StringHelper.FilterSql(PTNRequest.GetQueryString("MenuTip"));
            entity.Deving = int.Parse(deving);
            if (flag)
            {
                // Add returns 0, -1 or -2 for the failures handled below; any other value is
                // treated as success.
                int ret=BizSystemMenu.Add(entity);
                if (ret == 0)
                {
                    response.Write("操作失败");
                    return;
                }
                else if (ret == -1)
                {
                    response.Write("菜单编号已经被使用");
                    return;
                }
                else if (ret == -2)
                {
                    response.Write("在末级菜单里有重复的菜单");
                    return;
                }
               
                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("添加菜单《{0}({1})》", entity.MenuName, (entity.ParentCode + entity.MenuCode)));
                response.Write("操作成功");
            }
            else
            {
                string autocode = PTNRequest.GetQueryString("id");

                // The id for modify comes encoded and is decoded before the integer check.
                Tools.EncodeOrDecode(false, "*m", ref autocode);

                if (!StringHelper.IsInteger(autocode))
                {
                    response.Write("ID参数错误");
                    return;
                }
                entity.AutoCode = int.Parse(autocode);
                // Update's return value is ignored, and success is reported after it.
                BizSystemMenu.Update(entity);
                Log.Instance.Add(DorraTor.WebAdmin.Log.LogType.Warning, PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, string.Format("修改菜单《{0}({1})》", entity.MenuName, (entity.ParentCode + entity.MenuCode)));
                response.Write("操作成功");
            }
        }


        public bool IsReusable
        {
            get
            {
                // False keeps ASP.NET from reusing this instance, so every request gets a new
                // handler.
                return false;
            }
        }
    }
}
