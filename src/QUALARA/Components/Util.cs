using System;
using System.Collections.Generic;

namespace QUALARA.Components
{
    /// <summary>
    /// 字符串数组的常用判断与转换
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 数组中是否有与 value 相同的项
        /// </summary>
        public static bool Contains(string[] array, string value)
        {
            return array != null && Array.IndexOf(array, value) >= 0;
        }

        /// <summary>
        /// array 中是否有任一（非空）项也在 range 中
        /// </summary>
        public static bool SomeIn(string[] array, string[] range)
        {
            if (array == null || range == null) return false;
            foreach (string s in array)
            {
                if (!string.IsNullOrEmpty(s) && Array.IndexOf(range, s) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 数组转为列表（去掉空项与重复项）
        /// </summary>
        public static List<string> StringArrayToList(string[] array)
        {
            List<string> list = new List<string>();
            if (array == null) return list;
            foreach (string s in array)
            {
                if (!string.IsNullOrEmpty(s) && !list.Contains(s)) list.Add(s);
            }
            return list;
        }
    }
}
