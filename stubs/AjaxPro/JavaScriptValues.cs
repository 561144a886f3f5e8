// 替身：QUALARA.AjaxPro（AjaxPro 库的改名副本，本地任何包源都不提供）。
// 按调用方（HDGrid.cs、GridDesign.cs、AjaxInvokeProcessor.cs、AjaxInvoke_NetDisk.cs 等）所用的成员自行编写：
// JSON 值的对象模型、序列化/反序列化（经 Newtonsoft.Json）、方法处理器与运行 [AjaxMethod] 的 HTTP 处理程序。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace QUALARA.AjaxPro
{
    /// <summary>
    /// 标记可由浏览器脚本经 AjaxHandler 调用的方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class AjaxMethodAttribute : Attribute
    {
    }

    /// <summary>
    /// JSON 值的基类；标量值可按 IConvertible 转换（DataRowCollection.Find 等按列类型转换键值）
    /// </summary>
    public abstract class JavaScriptValue : IConvertible
    {
        /// <summary>对应的 .NET 值（字符串、布尔、数字；对象与数组为自身）</summary>
        public abstract object Value { get; }

        internal abstract JToken ToToken();

        public override string ToString()
        {
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        TypeCode IConvertible.GetTypeCode() { return TypeCode.Object; }
        bool IConvertible.ToBoolean(IFormatProvider p) { return Convert.ToBoolean(Value, p); }
        byte IConvertible.ToByte(IFormatProvider p) { return Convert.ToByte(Value, p); }
        char IConvertible.ToChar(IFormatProvider p) { return Convert.ToChar(Value, p); }
        DateTime IConvertible.ToDateTime(IFormatProvider p) { return Convert.ToDateTime(Value, p); }
        decimal IConvertible.ToDecimal(IFormatProvider p) { return Convert.ToDecimal(Value, p); }
        double IConvertible.ToDouble(IFormatProvider p) { return Convert.ToDouble(Value, p); }
        short IConvertible.ToInt16(IFormatProvider p) { return Convert.ToInt16(Value, p); }
        int IConvertible.ToInt32(IFormatProvider p) { return Convert.ToInt32(Value, p); }
        long IConvertible.ToInt64(IFormatProvider p) { return Convert.ToInt64(Value, p); }
        sbyte IConvertible.ToSByte(IFormatProvider p) { return Convert.ToSByte(Value, p); }
        float IConvertible.ToSingle(IFormatProvider p) { return Convert.ToSingle(Value, p); }
        string IConvertible.ToString(IFormatProvider p) { return ToString(); }
        object IConvertible.ToType(Type t, IFormatProvider p) { return Convert.ChangeType(Value, t, p); }
        ushort IConvertible.ToUInt16(IFormatProvider p) { return Convert.ToUInt16(Value, p); }
        uint IConvertible.ToUInt32(IFormatProvider p) { return Convert.ToUInt32(Value, p); }
        ulong IConvertible.ToUInt64(IFormatProvider p) { return Convert.ToUInt64(Value, p); }
    }

    /// <summary>JSON 字符串</summary>
    public class JavaScriptString : JavaScriptValue
    {
        private readonly string _s;
        public JavaScriptString(string s) { _s = s; }
        public override object Value { get { return _s; } }
        internal override JToken ToToken() { return _s == null ? JValue.CreateNull() : new JValue(_s); }
    }

    /// <summary>JSON 布尔值</summary>
    public class JavaScriptBoolean : JavaScriptValue
    {
        private readonly bool _b;
        public JavaScriptBoolean(bool b) { _b = b; }
        public override object Value { get { return _b; } }
        public override string ToString() { return _b ? "true" : "false"; }
        internal override JToken ToToken() { return new JValue(_b); }
    }

    /// <summary>JSON 数字（保留原文）</summary>
    public class JavaScriptNumber : JavaScriptValue
    {
        private readonly string _text;
        public JavaScriptNumber(string text) { _text = text; }
        public override object Value
        {
            get
            {
                long l;
                if (long.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                return decimal.Parse(_text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
        public override string ToString() { return _text; }
        internal override JToken ToToken() { return new JRaw(_text); }
    }

    /// <summary>JSON 对象，键保持加入的顺序</summary>
    public class JavaScriptObject : JavaScriptValue
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, JavaScriptValue> _values = new Dictionary<string, JavaScriptValue>();

        public override object Value { get { return this; } }

        public List<string> Keys { get { return _keys; } }

        public int Count { get { return _keys.Count; } }

        public void Add(string key, JavaScriptValue value)
        {
            if (!_values.ContainsKey(key)) _keys.Add(key);
            _values[key] = value;
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public JavaScriptValue this[string key]
        {
            get
            {
                JavaScriptValue v;
                return _values.TryGetValue(key, out v) ? v : null;
            }
            set { Add(key, value); }
        }

        public override string ToString() { return JavaScriptSerializer.Serialize(this); }

        internal override JToken ToToken()
        {
            JObject o = new JObject();
            foreach (string k in _keys) o[k] = _values[k] == null ? JValue.CreateNull() : _values[k].ToToken();
            return o;
        }
    }

    /// <summary>JSON 数组</summary>
    public class JavaScriptArray : JavaScriptValue, IEnumerable<JavaScriptValue>
    {
        private readonly List<JavaScriptValue> _items = new List<JavaScriptValue>();

        public override object Value { get { return this; } }

        public int Count { get { return _items.Count; } }

        public void Add(JavaScriptValue value) { _items.Add(value); }

        public JavaScriptValue this[int index] { get { return _items[index]; } }

        public IEnumerator<JavaScriptValue> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }

        public override string ToString() { return JavaScriptSerializer.Serialize(this); }

        internal override JToken ToToken()
        {
            JArray a = new JArray();
            foreach (JavaScriptValue v in _items) a.Add(v == null ? JValue.CreateNull() : v.ToToken());
            return a;
        }
    }
}
