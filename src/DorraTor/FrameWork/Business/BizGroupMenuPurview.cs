using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组的菜单权限（EA_GroupMenuPurview）
    /// </summary>
    public static class BizGroupMenuPurview
    {
        /// <summary>
        /// 组拥有的末级菜单编码，以“,”分隔
        /// </summary>
        public static string GetMenuListByGroupCode(string groupCode)
        {
            return GetMenuListByGroupCodeAndPMenuCode(groupCode, "");
        }

        /// <summary>
        /// 组在 pMenuCode 下拥有的末级菜单编码，以“,”分隔（pMenuCode 为空取全部）
        /// </summary>
        public static string GetMenuListByGroupCodeAndPMenuCode(string groupCode, string pMenuCode)
        {
            return StaticSqlDbOperator.GetDataList(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT MenuCode FROM EA_GroupMenuPurview WHERE GroupCode='{0}' AND MenuCode LIKE '{1}%' ORDER BY MenuCode",
                (groupCode ?? "").Replace("'", "''"), (pMenuCode ?? "").Replace("'", "''")));
        }
    }
}
