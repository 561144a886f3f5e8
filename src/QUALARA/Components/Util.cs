using System;

namespace QUALARA.Components
{
    /// <summary>
    /// 公用工具
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 两组值中是否有相同的（忽略空值）
        /// </summary>
        public static bool SomeIn(string[] values, string[] set)
        {
            if (values == null || set == null) return false;
            foreach (string v in values)
            {
                if (string.IsNullOrEmpty(v)) continue;
                if (Array.IndexOf(set, v) >= 0) return true;
            }
            return false;
        }
    }
}
