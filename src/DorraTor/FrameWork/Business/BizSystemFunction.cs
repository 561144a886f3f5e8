using System;
using System.Data;
using System.Data.SqlClient;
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

        /// <summary>
        /// 按自动编号取功能（不存在返回 null）
        /// </summary>
        public static EnSystemFunction GetEntry(int autoCode)
        {
            EntityList<EnSystemFunction> list = GetList("AutoCode=" + autoCode);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 添加功能（编码为末级菜单编码 + 3 位功能号）：返回新功能的自动编号；
        /// -1 编码已被使用，-2 末级菜单不存在，-3 与末级菜单编码重复，-4 与菜单编码重复，-5 菜单编码不足 9 位，0 失败
        /// </summary>
        public static int Add(EnSystemFunction en)
        {
            string parentCode = en.ParentCode ?? "";
            string functionCode = parentCode + en.FunctionCode;
            if (parentCode.Length < 9) return -5;
            if (GetEntryByFunctionCode(functionCode) != null) return -1;
            if (BizSystemMenuLast.GetEntryByMenuCode(parentCode) == null) return -2;
            if (BizSystemMenu.CountMenu(functionCode, true) > 0) return -3;
            if (BizSystemMenu.CountMenu(functionCode, false) > 0) return -4;
            object id = StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_SystemFunction(FunctionCode,MenuCode,FunctionName,FunctionTip,TypeSelectionZone,OrderNum) VALUES(@FunctionCode,@MenuCode,@FunctionName,@FunctionTip,@TypeSelectionZone,@OrderNum);SELECT SCOPE_IDENTITY()",
                new SqlParameter[] {
                    new SqlParameter("@FunctionCode", functionCode), new SqlParameter("@MenuCode", parentCode),
                    new SqlParameter("@FunctionName", en.FunctionName), new SqlParameter("@FunctionTip", en.FunctionTip),
                    new SqlParameter("@TypeSelectionZone", en.TypeSelectionZone), new SqlParameter("@OrderNum", en.OrderNum) });
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
        }

        /// <summary>
        /// 修改功能（按自动编号；编码不变）
        /// </summary>
        public static void Update(EnSystemFunction en)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_SystemFunction SET FunctionName=@FunctionName,FunctionTip=@FunctionTip,TypeSelectionZone=@TypeSelectionZone,OrderNum=@OrderNum WHERE AutoCode=@AutoCode",
                new SqlParameter[] {
                    new SqlParameter("@FunctionName", en.FunctionName), new SqlParameter("@FunctionTip", en.FunctionTip),
                    new SqlParameter("@TypeSelectionZone", en.TypeSelectionZone), new SqlParameter("@OrderNum", en.OrderNum),
                    new SqlParameter("@AutoCode", en.AutoCode) });
        }

        /// <summary>
        /// 删除功能
        /// </summary>
        public static void Delete(int autoCode)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, "DELETE FROM EA_SystemFunction WHERE AutoCode=" + autoCode);
        }
    }
}
