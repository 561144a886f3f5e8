using System;

namespace QUALARA.Components
{
    /// <summary>
    /// 通用的小工具
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// items 中是否有某一项在 candidates 中（忽略空项）
        /// </summary>
        public static bool SomeIn(string[] items, string[] candidates)
        {
            foreach (string item in items)
            {
                if (item.Length > 0 && Array.IndexOf(candidates, item) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// items 中是否有 value 这一项
        /// </summary>
        public static bool Contains(string[] items, string value)
        {
            return Array.IndexOf(items, value) >= 0;
        }
    }
}
