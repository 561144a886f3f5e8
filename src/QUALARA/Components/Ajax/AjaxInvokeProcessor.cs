/*
 * Prepares one method call for an Ajax request and serializes its result. The MethodName setter
 * passes the name to the base GetMethodInfo before storing it. Arguments are then built in one of
 * two ways: the JSON overload of RetreiveParameters matches a JSON object's keys to parameter
 * names, or InitParam creates the args array and AddParam fills it by position. SerializeObject
 * wraps the return value or exception as JSON. InitParam must run before AddParam, because
 * AddParam writes into the array InitParam creates.
 */
using System;
using System.Linq;
using System.Web;
using System.Reflection;
using QUALARA.AjaxPro;

namespace QUALARA.Components.Ajax
{
	/// <summary>
	/// 类的功能描述:调用Ajax页面上的有关方法
    /// </summary>
	public class AjaxInvokeProcessor:IMethodProcessor
	{
        //方法名
        private string methodName;
        //方法对应的参数
        private object[] args;

        #region 构造函数
        public AjaxInvokeProcessor(Type type)
			: base(type)
		{
		}
        public AjaxInvokeProcessor(HttpContext context, Type type)
            : base(context,type)
        { }
        #endregion

        #region 查找并反序列化方法的参数
        /// <summary>
        /// 取得方法的所有参数
        /// </summary>
		public override object[] RetreiveParameters()
		{
            // Returns the array built by InitParam and AddParam, or the one assigned through
            // Parameters; it is null if neither has run.
            return args;
		}

        /// <summary>
        /// 查找并反序列化方法的所有参数
        /// </summary>
        /// <param name="json">Json字符串</param>
		public override object[] RetreiveParameters(string json)
		{
			// Create parameters based on the types in the method and the request text.
			System.Reflection.ParameterInfo[] fInfo = this.method.GetParameters();
			// Each slot starts at the parameter's declared default, so a parameter missing from
			// the JSON keeps it; reflection reports DBNull.Value when there is no default.
			object[] oParams = new object[fInfo.Length];
			for (int i = 0; i < fInfo.Length; i++)
				oParams[i] = fInfo[i].DefaultValue;

			string strParams = json as string; // JSON-Parameters, if available

			// A null string, a literal "{}" or a method with no parameters returns the defaults
			// without parsing anything.
			if (strParams == null || fInfo.Length == 0 || strParams == "{}") // No parameters available
				return oParams;

			QUALARA.AjaxPro.JavaScriptObject jso = (QUALARA.AjaxPro.JavaScriptObject)QUALARA.AjaxPro.JavaScriptDeserializer.DeserializeFromJson(strParams, typeof(QUALARA.AjaxPro.JavaScriptObject));
			for (int i = 0; i < fInfo.Length; i++)
			{
				// Matching is by parameter name, not by position, and extra JSON keys are ignored;
				// for (int a, string b) with {"b":"x"}, only b is set.
				if (jso.Contains(fInfo[i].Name))
				{
					// Each value is deserialized to the parameter's declared type.
					oParams[i] = QUALARA.AjaxPro.JavaScriptDeserializer.Deserialize(jso[fInfo[i].Name], fInfo[i].ParameterType);
				}
			}

			return oParams;
		}
        #endregion

        #region 将方法的值序列化,方法的值在指定方法之后取得有效值
        /// <summary>
        /// 将方法的返回值序列化并返回
        /// </summary>
        /// <param name="o">方法的返回值</param>
        /// <returns>序列化后的Json字符串</returns>
		public string SerializeObject(object o)
		{
			// An exception is placed under an "error" key and any other value under a "value" key,
			// so the client can tell the two apart.
			string res;
			//序列化返回值
			if (o is System.Exception)
				res = "{\"error\":" + QUALARA.AjaxPro.JavaScriptSerializer.Serialize(o) + "}";
			else
				res = "{\"value\":" + QUALARA.AjaxPro.JavaScriptSerializer.Serialize(o) + "}";
			return res;
		}

        #endregion

        #region 处理参数(初始化、设定参数初始值)
        /// <summary>
        /// 初始化参数并设定参数的初始值
        /// </summary>
        /// <returns>返回参数的个数，-1为错误</returns>
        public int InitParam()
        {
            try
            {
                // Create parameters based on the types in the method and the request text.
                System.Reflection.ParameterInfo[] fInfo = this.method.GetParameters();
                // Replaces any earlier array, which discards values already set by AddParam.
                args = new object[fInfo.Length];
                for (int i = 0; i < fInfo.Length; i++)
                    args[i] = fInfo[i].DefaultValue;
                return fInfo.Length;
            }
            catch
            {
                // Any failure, such as GetParameters throwing, yields -1 and leaves args
                // unchanged.
                return -1;
            }
        }

        /// <summary>
        /// 设定参数的值
        /// </summary>
        /// <param name="index">参数的顺序索引</param>
        /// <param name="val">参数值</param>
        public void AddParam(int index, object val)
        {
            //放入参数数组
            args[index] = val;
        }
        /// <summary>
        /// 方法的参数
        /// </summary>
        public override object[] Parameters
        {
            get
            {
                return this.args;
            }
            set
            {
                this.args = value;
            }
        }
        #endregion

        #region 处理方法名
        /// <summary>
        /// 获取或设定方法名称
        /// </summary>
        public override string MethodName
		{
			get
			{
				return this.methodName;
			}
			set
			{
                // GetMethodInfo runs first, so if it throws, methodName keeps its previous value.
                GetMethodInfo(value);
                this.methodName = value;
            }
        }
        #endregion
    }
}
