using System;
using System.Data;
using System.Data.SqlClient;
using DorraTor.EaLogin;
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
                foreach (DataRow dr in dt.Rows) list.Add(Fill(dr));
            }
            return list;
        }

        /// <summary>
        /// 公告管理列表（同 GetListWithContent）
        /// </summary>
        public static EntityList<EnSystemNews> GetLogList(string systemCode, int pageIndex, int pageSize, ref int totalCount, int corpID)
        {
            return GetListWithContent(systemCode, pageIndex, pageSize, out totalCount, corpID);
        }

        /// <summary>
        /// 取当前单位的一条公告；没有时返回 null
        /// </summary>
        public static EnSystemNews Get(int autoCode)
        {
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(Common.FrameWorkSqlConnStr,
                "SELECT AutoCode,CorpID,Title,Content,AddTime,UserID,RealName,SystemCode FROM EA_SystemNews WHERE AutoCode=@AutoCode AND CorpID=@CorpID",
                new SqlParameter[] { new SqlParameter("@AutoCode", autoCode), new SqlParameter("@CorpID", EaUser.Instance.CorpID) });
            return dr == null ? null : Fill(dr);
        }

        /// <summary>
        /// 发布公告，返回新公告的编号（失败时为 0）
        /// </summary>
        public static int Add(EnSystemNews entry)
        {
            object id = StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_SystemNews(CorpID,Title,Content,AddTime,Type,TitleColor,TopDays,ReadCount,RealName,UserID,SystemCode) VALUES(@CorpID,@Title,@Content,GETDATE(),0,'#000000',0,0,@RealName,@UserID,@SystemCode);SELECT SCOPE_IDENTITY()",
                Parameters(entry));
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
        }

        /// <summary>
        /// 修改本单位公告的系统、标题与内容
        /// </summary>
        public static bool Edit(EnSystemNews entry)
        {
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "UPDATE EA_SystemNews SET SystemCode=@SystemCode,Title=@Title,Content=@Content WHERE AutoCode=@AutoCode AND CorpID=@CorpID",
                Parameters(entry)) > 0;
        }

        /// <summary>
        /// 删除当前单位的一条公告及其已读记录
        /// </summary>
        public static bool Del(int autoCode)
        {
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_SystemNewsRead WHERE ID IN(SELECT AutoCode FROM EA_SystemNews WHERE AutoCode=@AutoCode AND CorpID=@CorpID);DELETE FROM EA_SystemNews WHERE AutoCode=@AutoCode AND CorpID=@CorpID",
                new SqlParameter[] { new SqlParameter("@AutoCode", autoCode), new SqlParameter("@CorpID", EaUser.Instance.CorpID) }) > 0;
        }

        private static SqlParameter[] Parameters(EnSystemNews entry)
        {
            return new SqlParameter[] {
                new SqlParameter("@AutoCode", entry.AutoCode), new SqlParameter("@CorpID", entry.CorpID),
                new SqlParameter("@Title", entry.Title), new SqlParameter("@Content", entry.Content),
                new SqlParameter("@RealName", entry.RealName ?? ""), new SqlParameter("@UserID", entry.UserID),
                new SqlParameter("@SystemCode", entry.SystemCode) };
        }

        private static EnSystemNews Fill(DataRow dr)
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
            return en;
        }
    }
}
