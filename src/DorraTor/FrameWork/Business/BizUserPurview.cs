using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 个人自定义权限（EA_UserPurview）与用户拥有的权限
    /// </summary>
    public static class BizUserPurview
    {
        /// <summary>
        /// 更新个人自定义权限。option 按位：4 取消自定义（删除），2 修改周边分类 XML；0 增加。
        /// Type 1 授予时经 EA_spMenuOrFunctionPurviewGrant（授权人为当前用户，须拥有该权限），被拒绝时抛出异常；Type 0 收回。
        /// </summary>
        public static void UpdateUserDefinedPurview(EnUserDefinedPurview en, int option)
        {
            SqlParameter[] key = new SqlParameter[] { new SqlParameter("@userID", en.UserID), new SqlParameter("@agentID", en.AgentID), new SqlParameter("@code", en.Code) };
            if ((option & 4) == 4)
            {
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "DELETE FROM EA_UserPurview WHERE UserID=@userID AND ISNULL(AgentID,0)=@agentID AND Code=@code", key);
                return;
            }
            if (en.Type == 1)
            {
                SqlParameter[] prams = {
                    new SqlParameter("@userID", en.UserID),
                    new SqlParameter("@agentID", en.AgentID),
                    new SqlParameter("@purviewCode", en.Code),
                    new SqlParameter("@classXml", en.ClassXml ?? ""),
                    new SqlParameter("@type", en.IsMenu ? 1 : 2),
                    new SqlParameter("@grantorID", EaUser.Instance.UserID),
                    new SqlParameter("@result", SqlDbType.Int) };
                prams[6].Direction = ParameterDirection.Output;
                SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spMenuOrFunctionPurviewGrant", prams);
                int result = Convert.ToInt32(prams[6].Value);
                if (result != 0)
                    throw new InvalidOperationException(GetGrantResultText(result));
                if ((option & 2) == 2 && string.IsNullOrEmpty(en.ClassXml))
                    StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                        "UPDATE EA_UserPurview SET ClassXml=NULL WHERE UserID=@userID AND ISNULL(AgentID,0)=@agentID AND Code=@code", key);
                return;
            }
            // 收回：不收回上级（超级管理员组成员）的权限；收回授予代理人的不在此限
            if (en.AgentID == 0 && StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT UserID FROM EA_UserGroupUser WHERE UserID=@userID AND GroupCode='ADM'", new SqlParameter[] { new SqlParameter("@userID", en.UserID) }) != null)
                throw new InvalidOperationException(GetGrantResultText(3));
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "IF EXISTS(SELECT 1 FROM EA_UserPurview WHERE UserID=@userID AND ISNULL(AgentID,0)=@agentID AND Code=@code)" +
                " UPDATE EA_UserPurview SET Type=0, IsMenu=@isMenu, ClassXml=CASE WHEN @setXml=1 THEN @classXml ELSE ClassXml END WHERE UserID=@userID AND ISNULL(AgentID,0)=@agentID AND Code=@code" +
                " ELSE INSERT INTO EA_UserPurview(UserID,AgentID,Code,IsMenu,Type,ClassXml) VALUES(@userID,@agentID,@code,@isMenu,0,@classXml)",
                new SqlParameter[] { new SqlParameter("@userID", en.UserID), new SqlParameter("@agentID", en.AgentID), new SqlParameter("@code", en.Code),
                                     new SqlParameter("@isMenu", en.IsMenu ? 1 : 0), new SqlParameter("@setXml", (option & 2) == 2 ? 1 : 0),
                                     new SqlParameter("@classXml", (object)en.ClassXml ?? DBNull.Value) });
        }

        /// <summary>
        /// EA_spMenuOrFunctionPurviewGrant 的结果说明
        /// </summary>
        private static string GetGrantResultText(int result)
        {
            switch (result)
            {
                case 1: return "参数错误";
                case 2: return "受派者未开通";
                case 3: return "不可以给上级授权";
                case 4: return "您没有这个菜单或功能的权限，不能授予别人";
                default: return "授权失败";
            }
        }

        /// <summary>
        /// 本单位拥有（或被收回）某菜单/功能权限的用户：UserID、IsForbid（1 被个人收回）
        /// </summary>
        private static DataTable GetUsersOfPurview(string code)
        {
            return StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT U.UserID," +
                " CASE WHEN EXISTS(SELECT 1 FROM EA_UserPurview D WHERE D.UserID=U.UserID AND ISNULL(D.AgentID,0)=0 AND D.Code=@code AND D.Type=0)" +
                "       AND NOT EXISTS(SELECT 1 FROM EA_UserGroupUser A WHERE A.UserID=U.UserID AND A.GroupCode='ADM') THEN 1 ELSE 0 END AS IsForbid" +
                " FROM EA_User U WHERE U.CorpID=@corpID AND (" +
                "  EXISTS(SELECT 1 FROM EA_UserGroupUser A WHERE A.UserID=U.UserID AND A.GroupCode='ADM')" +
                "  OR EXISTS(SELECT 1 FROM EA_UserGroupUser G INNER JOIN EA_GroupMenuPurview P ON P.GroupCode=G.GroupCode WHERE G.UserID=U.UserID AND P.MenuCode=@code)" +
                "  OR EXISTS(SELECT 1 FROM EA_UserGroupUser G INNER JOIN EA_GroupFunctionPurview P ON P.GroupCode=G.GroupCode WHERE G.UserID=U.UserID AND P.FunctionCode=@code)" +
                "  OR EXISTS(SELECT 1 FROM EA_UserPurview P WHERE P.UserID=U.UserID AND ISNULL(P.AgentID,0)=0 AND P.Code=@code))" +
                " ORDER BY U.UserID",
                new SqlParameter[] { new SqlParameter("@code", code ?? ""), new SqlParameter("@corpID", EaUser.Instance.CorpID) });
        }

        /// <summary>
        /// 本单位拥有（或被收回）某权限的用户数
        /// </summary>
        public static int GetUserCountWhoHasThePurview(string code)
        {
            return GetUsersOfPurview(code).Rows.Count;
        }

        /// <summary>
        /// 拥有某权限的用户的一页：每项为 “用户编号|是否被收回（1/0）”
        /// </summary>
        public static List<string> GetUserIDListPageData(string code, int pageIndex, int pageSize)
        {
            List<string> list = new List<string>();
            DataTable dt = GetUsersOfPurview(code);
            if (pageIndex < 1) pageIndex = 1;
            for (int i = (pageIndex - 1) * pageSize; i < dt.Rows.Count && i < pageIndex * pageSize; i++)
                list.Add(string.Format("{0}|{1}", dt.Rows[i]["UserID"], dt.Rows[i]["IsForbid"]));
            return list;
        }

        /// <summary>
        /// 用户本人对某菜单/功能的自定义周边分类 XML（每项以 “&lt;Classes&gt;\n” 开头，连接后去掉 “&lt;/Classes&gt;&lt;Classes&gt;\n” 即合为一个）
        /// </summary>
        public static List<string> GetPurviewClassXml(long userID, string code, bool isMenu)
        {
            List<string> list = new List<string>();
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT ClassXml FROM EA_UserPurview WHERE UserID=@userID AND ISNULL(AgentID,0)=0 AND Code=@code AND ISNULL(ClassXml,'')<>''",
                new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@code", code ?? "") });
            foreach (DataRow dr in dt.Rows)
            {
                string xml = dr["ClassXml"].ToString().Trim();
                if (xml.StartsWith("<Classes>") && !xml.StartsWith("<Classes>\n"))
                    xml = "<Classes>\n" + xml.Substring("<Classes>".Length);
                list.Add(xml);
            }
            return list;
        }

        /// <summary>
        /// 用户拥有的菜单与功能权限及其来源（见 EnPurviewItem.PurviewType）；withGroups 时含所在组授予的。groups 返回用户所在的组
        /// </summary>
        public static EntityList<EnPurviewItem> GetUserPurviewList(long userID, bool withGroups, ref EntityList<EnUserGroup> groups)
        {
            groups = new EntityList<EnUserGroup>();
            foreach (string groupCode in BizUserGroup.GetGroupsOfUser(userID))
            {
                EnUserGroup group = BizUserGroup.GetEntryByGroupCode(groupCode);
                if (group != null) groups.Add(group);
            }
            EntityList<EnPurviewItem> list = new EntityList<EnPurviewItem>();
            SqlParameter[] p = new SqlParameter[] { new SqlParameter("@userID", userID) };
            if (withGroups)
            {
                foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                    "SELECT P.MenuCode AS Code, P.GroupCode, 1 AS PurviewType FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode=P.GroupCode WHERE G.UserID=@userID" +
                    " UNION ALL SELECT P.FunctionCode, P.GroupCode, 8 FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode=P.GroupCode WHERE G.UserID=@userID", p).Rows)
                    list.Add(NewItem(dr["Code"].ToString(), dr["GroupCode"].ToString(), Convert.ToInt32(dr["PurviewType"])));
            }
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT Code, ISNULL(IsMenu,1) AS IsMenu, ISNULL(Type,1) AS Type FROM EA_UserPurview WHERE UserID=@userID AND ISNULL(AgentID,0)=0",
                new SqlParameter[] { new SqlParameter("@userID", userID) }).Rows)
            {
                bool isMenu = Convert.ToInt32(dr["IsMenu"]) == 1, granted = Convert.ToInt32(dr["Type"]) == 1;
                list.Add(NewItem(dr["Code"].ToString(), "", isMenu ? (granted ? 2 : 4) : (granted ? 16 : 32)));
            }
            return list;
        }

        private static EnPurviewItem NewItem(string code, string groupCode, int purviewType)
        {
            EnPurviewItem en = new EnPurviewItem();
            en.MenuCodeOrFunctionCode = code;
            en.GroupCode = groupCode;
            en.PurviewType = purviewType;
            return en;
        }
    }
}
