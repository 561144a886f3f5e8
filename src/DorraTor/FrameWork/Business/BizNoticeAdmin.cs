using System;
using System.Data;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 系统公告（EA_SystemNews）
    /// </summary>
    public static class BizNoticeAdmin
    {
        /// <summary>
        /// 单位的公告（含内容），按发布时间倒序分页；systemCode 为空时取全部系统
        /// </summary>
        public static EntityList<EnSystemNews> GetListWithContent(string systemCode, int pageIndex, int pageSize, out int totalCount, int corpID)
        {
            string where = string.Format("CorpID={0}", corpID);
            if (!string.IsNullOrEmpty(systemCode))
                where += string.Format(" AND SystemCode='{0}'", systemCode.Replace("'", "''"));
            totalCount = 0;
            EntityList<EnSystemNews> list = new EntityList<EnSystemNews>();
            using (DbOperator db = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr))
            {
                DataTable dt = db.GetPagingDataTable("EA_SystemNews", "AutoCode,CorpID,Title,Content,AddTime,UserID,RealName,SystemCode",
                    "AutoCode", pageSize, pageIndex, where, "ORDER BY AddTime DESC", ref totalCount);
                if (dt == null) return list;
                foreach (DataRow dr in dt.Rows)
                {
                    EnSystemNews en = new EnSystemNews();
                    en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
                    en.CorpID = Convert.ToInt32(dr["CorpID"]);
                    en.Title = dr["Title"].ToString();
                    en.Content = dr["Content"].ToString();
                    en.AddTime = Convert.ToDateTime(dr["AddTime"]);
                    en.UserID = dr["UserID"] == DBNull.Value ? 0 : Convert.ToInt64(dr["UserID"]);
                    en.RealName = dr["RealName"].ToString();
                    en.SystemCode = dr["SystemCode"].ToString();
                    list.Add(en);
                }
            }
            return list;
        }
    }
}
