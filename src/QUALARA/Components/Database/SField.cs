using System;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// 字段结构（CFieldsPack 的元素）：字段名、字段值、字段类型、是否主键
    /// </summary>
    public struct SField
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 字段值
        /// </summary>
        public object FieldValue { get; set; }

        /// <summary>
        /// 字段类型（N 整数、F 浮点、S 字符串、D 日期、B 布尔 等）
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// 是否是主键（修改记录时作条件，不修改）
        /// </summary>
        public bool FieldKey { get; set; }
    }
}
