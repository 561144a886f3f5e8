using System;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// 文件类型判断（网盘按内容搜索时只读文本文件）
    /// </summary>
    public static class FileManager
    {
        private static readonly string[] TextExtensions = { ".txt", ".htm", ".html", ".xml", ".css", ".js", ".csv", ".ini", ".log", ".sql", ".config", ".aspx", ".ascx", ".asp", ".cs", ".json", ".md" };

        /// <summary>
        /// 扩展名（含“.”）是否为文本文件
        /// </summary>
        public static bool IsTextFile(string extension)
        {
            return Array.IndexOf(TextExtensions, (extension ?? "").ToLower()) >= 0;
        }
    }
}
