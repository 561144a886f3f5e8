// 替身：Open Flash Chart 2 的 .NET 包装库（命名空间 OpenFlashChart），没有包源提供。
// 只有 087 销售构成图与 088 销售趋势图所用的类型与成员：图表 OpenFlashChart（背景色、标题、元素、X/Y 轴、ToPrettyString），
// 元素 Bar、Bar3D、Line、Pie 及其值 BarValue、PieValue，标题 Title。ToPrettyString 写出 Open Flash Chart 2 读取的图表 JSON
// （title/elements/x_axis/y_axis/bg_colour，元素 type 为 bar、bar_3d、line、pie），由 Newtonsoft.Json 写成。
// 画图的 Flash 播放器不在此列。
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OpenFlashChart
{
    /// <summary>
    /// 一张图表：页面把 ToPrettyString() 的 JSON 交给 Flash 播放器
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OpenFlashChart
    {
        private readonly List<ChartElement> _elements = new List<ChartElement>();
        private readonly XAxis _xAxis = new XAxis();
        private readonly YAxis _yAxis = new YAxis();

        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public Title Title { get; set; }

        [JsonProperty("elements")]
        public IList<ChartElement> Elements { get { return _elements; } }

        [JsonProperty("x_axis")]
        public XAxis X_Axis { get { return _xAxis; } }

        [JsonProperty("y_axis")]
        public YAxis Y_Axis { get { return _yAxis; } }

        [JsonProperty("bg_colour", NullValueHandling = NullValueHandling.Ignore)]
        public string Bgcolor { get; set; }

        public void AddElement(ChartElement element)
        {
            _elements.Add(element);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        public string ToPrettyString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    /// <summary>
    /// 图表标题
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Title
    {
        public Title(string text)
        {
            Text = text;
            Style = "font-size:14px;";
        }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("style")]
        public string Style { get; set; }
    }

    /// <summary>
    /// 图表元素（柱、线、饼）：类型与值
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ChartElement
    {
        protected ChartElement(string type)
        {
            Type = type;
        }

        [JsonProperty("type")]
        public string Type { get; private set; }

        [JsonProperty("values")]
        public IList Values { get; set; }

        [JsonProperty("tip", NullValueHandling = NullValueHandling.Ignore)]
        public string Tooltip { get; set; }
    }

    public class Bar : ChartElement
    {
        public Bar() : base("bar") { }
    }

    public class Bar3D : ChartElement
    {
        public Bar3D() : base("bar_3d") { }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Line : ChartElement
    {
        private readonly DotStyle _dotStyle = new DotStyle();

        public Line() : base("line") { }

        [JsonProperty("dot-style")]
        public DotStyle DotStyleType { get { return _dotStyle; } }
    }

    /// <summary>
    /// 折线上点的样式（solid-dot、hollow-dot ...）
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DotStyle
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }

    public class Pie : ChartElement
    {
        public Pie() : base("pie") { }
    }

    /// <summary>
    /// 一根柱：高度与颜色
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BarValue
    {
        /// <summary> 柱的常用颜色 </summary>
        public static readonly string[] BarColors = { "#3366CC", "#DC3912", "#FF9900", "#109618", "#990099", "#0099C6" };

        public BarValue(int top, string colour)
        {
            Top = top;
            Colour = colour;
        }

        [JsonProperty("top")]
        public int Top { get; set; }

        [JsonProperty("colour", NullValueHandling = NullValueHandling.Ignore)]
        public string Colour { get; set; }
    }

    /// <summary>
    /// 一块饼：值与标签
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PieValue
    {
        public PieValue(double value, string label)
        {
            Value = value;
            Label = label;
        }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }

    /// <summary>
    /// X 轴：网格颜色与刻度标签
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class XAxis
    {
        private readonly XAxisLabels _labels = new XAxisLabels();

        [JsonProperty("grid-colour", NullValueHandling = NullValueHandling.Ignore)]
        public string GridColour { get; set; }

        [JsonProperty("labels")]
        public XAxisLabels Labels { get { return _labels; } }

        public void SetLabels(IList<string> labels)
        {
            _labels.Labels = new List<string>(labels);
        }
    }

    /// <summary>
    /// X 轴的标签；Vertical 时竖排
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class XAxisLabels
    {
        [JsonProperty("labels")]
        public IList<string> Labels { get; set; }

        public bool Vertical { get; set; }

        [JsonProperty("rotate", NullValueHandling = NullValueHandling.Ignore)]
        private string Rotate { get { return Vertical ? "vertical" : null; } }
    }

    /// <summary>
    /// Y 轴：范围、步长、网格颜色、刻度长度，Offset 为假时从 0 起画
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class YAxis
    {
        [JsonProperty("grid-colour", NullValueHandling = NullValueHandling.Ignore)]
        public string GridColour { get; set; }

        [JsonProperty("min", NullValueHandling = NullValueHandling.Ignore)]
        public double? Min { get; set; }

        [JsonProperty("max", NullValueHandling = NullValueHandling.Ignore)]
        public double? Max { get; set; }

        [JsonProperty("steps", NullValueHandling = NullValueHandling.Ignore)]
        public double? Steps { get; set; }

        [JsonProperty("offset")]
        public bool Offset { get; set; }

        [JsonProperty("tick-length")]
        public int TickLength { get; set; }

        public void SetRange(double min, double max, double step)
        {
            Min = min;
            Max = max;
            Steps = step;
        }
    }
}
