using System;
using System.Data;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 菜单下的功能（EA_SystemFunction）
    /// </summary>
    public static class BizSystemFunction
    {
        private static EntityList<EnSystemFunction> GetList(string where)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_SystemFunction WHERE " + where + " ORDER BY OrderNum,FunctionCode");
            EntityList<EnSystemFunction> list = new EntityList<EnSystemFunction>();
            foreach (DataRow dr in dt.Rows)
            {
                EnSystemFunction en = new EnSystemFunction();
                en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
                en.FunctionCode = dr["FunctionCode"].ToString();
                en.ParentCode = dr["MenuCode"].ToString();
                en.FunctionName = dr["FunctionName"].ToString();
                en.FunctionTip = dr["FunctionTip"].ToString();
                en.TypeSelectionZone = dr["TypeSelectionZone"].ToString();
                en.OrderNum = dr["OrderNum"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OrderNum"]);
                list.Add(en);
            }
            return list;
        }

        /// <summary>
        /// 按功能编码取功能
        /// </summary>
        public static EnSystemFunction GetEntryByFunctionCode(string functionCode)
        {
            EntityList<EnSystemFunction> list = GetList(string.Format("FunctionCode='{0}'", (functionCode ?? "").Replace("'", "''")));
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// menuCode 下的全部功能（menuCode 为空取全部）
        /// </summary>
        public static EntityList<EnSystemFunction> GetEntryListByMenuCode(string menuCode)
        {
            return GetList(string.Format("MenuCode LIKE '{0}%'", (menuCode ?? "").Replace("'", "''")));
        }
    }
}
