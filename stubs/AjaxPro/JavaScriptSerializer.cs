// 替身：QUALARA.AjaxPro 的序列化与反序列化（见 JavaScriptValues.cs 顶部说明），JSON 文本由 Newtonsoft.Json 读写。
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QUALARA.AjaxPro
{
    /// <summary>
    /// .NET 值到 JSON 文本。DataTable 写成 {"Name","Columns":[列名],"Rows":[{列:值}]}，DataSet 写成 {"Tables":[...]}，
    /// 异常写成 {"Message","Type"}，日期写成 yyyy-MM-dd HH:mm:ss。
    /// </summary>
    public class JavaScriptSerializer
    {
        public static string Serialize(object o)
        {
            return ToToken(o).ToString(Formatting.None);
        }

        internal static JToken ToToken(object o)
        {
            if (o == null || o is DBNull) return JValue.CreateNull();
            if (o is JavaScriptValue) return ((JavaScriptValue)o).ToToken();
            if (o is string || o is bool || o is char || o is Guid) return new JValue(o);
            if (o is DateTime) return new JValue(((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            if (o is Enum) return new JValue(o.ToString());
            if (o.GetType().IsPrimitive || o is decimal) return new JValue(o);
            if (o is DataSet)
            {
                JArray tables = new JArray();
                foreach (DataTable t in ((DataSet)o).Tables) tables.Add(ToToken(t));
                return new JObject(new JProperty("Tables", tables));
            }
            if (o is DataTable)
            {
                DataTable dt = (DataTable)o;
                JArray cols = new JArray();
                foreach (DataColumn c in dt.Columns) cols.Add(c.ColumnName);
                JArray rows = new JArray();
                foreach (DataRow r in dt.Rows) rows.Add(ToToken(r));
                return new JObject(new JProperty("Name", dt.TableName), new JProperty("Columns", cols), new JProperty("Rows", rows));
            }
            if (o is DataRow)
            {
                DataRow dr = (DataRow)o;
                JObject row = new JObject();
                foreach (DataColumn c in dr.Table.Columns) row[c.ColumnName] = ToToken(dr[c]);
                return row;
            }
            if (o is Exception)
            {
                Exception e = (Exception)o;
                return new JObject(new JProperty("Message", e.Message), new JProperty("Type", e.GetType().FullName));
            }
            if (o is NameValueCollection)
            {
                NameValueCollection nv = (NameValueCollection)o;
                JObject obj = new JObject();
                foreach (string k in nv.AllKeys) obj[k ?? ""] = nv[k];
                return obj;
            }
            if (o is IDictionary)
            {
                JObject obj = new JObject();
                foreach (DictionaryEntry de in (IDictionary)o) obj[Convert.ToString(de.Key, CultureInfo.InvariantCulture)] = ToToken(de.Value);
                return obj;
            }
            if (o is IEnumerable)
            {
                JArray arr = new JArray();
                foreach (object item in (IEnumerable)o) arr.Add(ToToken(item));
                return arr;
            }
            return JToken.FromObject(o);
        }
    }

    /// <summary>
    /// JSON 文本到 JavaScriptValue，再到方法参数所要的 .NET 类型
    /// </summary>
    public class JavaScriptDeserializer
    {
        public static object DeserializeFromJson(string json, Type type)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(json));
            reader.DateParseHandling = DateParseHandling.None;
            reader.FloatParseHandling = FloatParseHandling.Decimal;
            return Deserialize(FromToken(JToken.ReadFrom(reader)), type);
        }

        public static object Deserialize(JavaScriptValue value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(object))
            {
                if (value is JavaScriptArray) return Deserialize(value, typeof(object[]));
                return value is JavaScriptObject ? (object)value : value.Value;
            }
            if (type == typeof(string))
                return value.ToString();
            if (type == typeof(NameValueCollection))
            {
                JavaScriptObject obj = value as JavaScriptObject;
                if (obj == null) throw new InvalidCastException("需要 JSON 对象：" + type.Name);
                NameValueCollection nv = new NameValueCollection();
                foreach (string k in obj.Keys) nv.Add(k, obj[k] == null ? "" : obj[k].ToString());
                return nv;
            }
            if (type.IsArray)
            {
                JavaScriptArray arr = value as JavaScriptArray;
                if (arr == null) throw new InvalidCastException("需要 JSON 数组：" + type.Name);
                Array result = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++) result.SetValue(Deserialize(arr[i], type.GetElementType()), i);
                return result;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.Parse(target, value.ToString(), true);
            if (target == typeof(DateTime))
                return Convert.ToDateTime(value.ToString(), CultureInfo.InvariantCulture);
            if (typeof(IConvertible).IsAssignableFrom(target) && !(value is JavaScriptObject) && !(value is JavaScriptArray))
                return Convert.ChangeType(value.Value, target, CultureInfo.InvariantCulture);
            return value.ToToken().ToObject(type);
        }

        private static JavaScriptValue FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JavaScriptObject obj = new JavaScriptObject();
                    foreach (JProperty p in ((JObject)token).Properties()) obj.Add(p.Name, FromToken(p.Value));
                    return obj;
                case JTokenType.Array:
                    JavaScriptArray arr = new JavaScriptArray();
                    foreach (JToken t in (JArray)token) arr.Add(FromToken(t));
                    return arr;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JavaScriptNumber(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Boolean:
                    return new JavaScriptBoolean((bool)token);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return new JavaScriptString(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
            }
        }
    }
}
