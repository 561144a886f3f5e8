using System;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// 存储过程参数结构（CParamsPack 的元素）：参数名、参数值、参数类型、参数长度、是否输出参数
    /// </summary>
    public struct SParam
    {
        /// <summary>
        /// 参数名（不含 @）
        /// </summary>
        public string ParamName { get; set; }

        /// <summary>
        /// 参数值；输出参数执行后为返回值的字符串
        /// </summary>
        public object ParamValue { get; set; }

        /// <summary>
        /// 参数类型（N 整数、F 浮点、S 字符串、V Unicode 字符串、D 日期、B 布尔、P 图像、M 货币、T 文本、C 字符）
        /// </summary>
        public string ParamType { get; set; }

        /// <summary>
        /// 参数长度（数字字符串）
        /// </summary>
        public string ParamLength { get; set; }

        /// <summary>
        /// 是否是输出参数
        /// </summary>
        public bool ParamOutput { get; set; }
    }
}
