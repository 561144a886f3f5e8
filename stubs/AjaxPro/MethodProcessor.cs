// 替身：QUALARA.AjaxPro 的方法处理器与调用助手（见 JavaScriptValues.cs 顶部说明）。
using System;
using System.Globalization;
using System.Reflection;
using System.Web;

namespace QUALARA.AjaxPro
{
    /// <summary>
    /// 找到一个类型上的方法并备好它的参数；ProcessorHelper 据此调用
    /// </summary>
    public abstract class IMethodProcessor
    {
        protected HttpContext context;
        protected Type type;
        /// <summary>当前方法（GetMethodInfo 之后有效）</summary>
        protected MethodInfo method;
        private string _methodName;
        private object[] _parameters = new object[0];

        protected IMethodProcessor(Type type) : this(HttpContext.Current, type)
        {
        }

        protected IMethodProcessor(HttpContext context, Type type)
        {
            this.context = context;
            this.type = type;
        }

        internal Type InvokeType { get { return type; } }
        internal MethodInfo Method { get { return method; } }

        /// <summary>
        /// 按名称找公开方法（静态或实例）；同名时取标有 [AjaxMethod] 的那个
        /// </summary>
        protected void GetMethodInfo(string methodName)
        {
            method = null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
            {
                if (m.Name != methodName) continue;
                if (method == null || (!IsAjaxMethod(method) && IsAjaxMethod(m))) method = m;
            }
        }

        internal static bool IsAjaxMethod(MethodInfo m)
        {
            return m.GetCustomAttributes(typeof(AjaxMethodAttribute), true).Length > 0;
        }

        public virtual string MethodName
        {
            get { return _methodName; }
            set { GetMethodInfo(value); _methodName = value; }
        }

        public virtual object[] Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public virtual object[] RetreiveParameters()
        {
            return Parameters;
        }

        /// <summary>
        /// 由 JSON 对象按参数名取出各参数；缺少的参数取其默认值
        /// </summary>
        public virtual object[] RetreiveParameters(string json)
        {
            ParameterInfo[] pis = method.GetParameters();
            object[] values = new object[pis.Length];
            JavaScriptObject named = string.IsNullOrEmpty(json) ? new JavaScriptObject()
                : (JavaScriptObject)JavaScriptDeserializer.DeserializeFromJson(json, typeof(JavaScriptObject));
            for (int i = 0; i < pis.Length; i++)
            {
                if (named.Contains(pis[i].Name))
                    values[i] = JavaScriptDeserializer.Deserialize(named[pis[i].Name], pis[i].ParameterType);
                else if (pis[i].HasDefaultValue)
                    values[i] = pis[i].DefaultValue;
                else if (pis[i].IsDefined(typeof(ParamArrayAttribute), false))
                    values[i] = Array.CreateInstance(pis[i].ParameterType.GetElementType(), 0);
                else
                    values[i] = pis[i].ParameterType.IsValueType ? Activator.CreateInstance(pis[i].ParameterType) : null;
            }
            return values;
        }
    }

    /// <summary>
    /// 调用处理器选定的方法；方法抛出的异常作为返回值交回（与序列化时的 error 对应）
    /// </summary>
    public class ProcessorHelper
    {
        private readonly IMethodProcessor _processor;

        public ProcessorHelper(IMethodProcessor processor)
        {
            _processor = processor;
        }

        public object Invoke()
        {
            MethodInfo m = _processor.Method;
            if (m == null)
                return new MissingMethodException(_processor.InvokeType.FullName, _processor.MethodName);
            object[] args = _processor.RetreiveParameters() ?? new object[0];
            ParameterInfo[] pis = m.GetParameters();
            if (pis.Length != args.Length)
            {
                foreach (MethodInfo other in _processor.InvokeType.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    if (other.Name == m.Name && other.GetParameters().Length == args.Length) { m = other; pis = other.GetParameters(); break; }
                }
            }
            if (pis.Length > 0 && pis[pis.Length - 1].IsDefined(typeof(ParamArrayAttribute), false)
                && !(args.Length == pis.Length && (args[args.Length - 1] == null || pis[pis.Length - 1].ParameterType.IsInstanceOfType(args[args.Length - 1]))))
            {
                args = PackParams(args, pis);
            }
            if (pis.Length != args.Length)
                return new TargetParameterCountException(m.Name + "：参数个数不符");
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = pis[i].ParameterType;
                if (args[i] != null && !pt.IsInstanceOfType(args[i]) && args[i] is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
                    args[i] = Convert.ChangeType(args[i], Nullable.GetUnderlyingType(pt) ?? pt, CultureInfo.InvariantCulture);
            }
            try
            {
                object target = m.IsStatic ? null : Activator.CreateInstance(_processor.InvokeType);
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException;
            }
            catch (ArgumentException e)
            {
                return e;
            }
        }

        private static object[] PackParams(object[] args, ParameterInfo[] pis)
        {
            int fixedCount = pis.Length - 1;
            Type elementType = pis[fixedCount].ParameterType.GetElementType();
            object[] packed = new object[pis.Length];
            Array rest = Array.CreateInstance(elementType, Math.Max(0, args.Length - fixedCount));
            for (int i = 0; i < args.Length; i++)
            {
                if (i < fixedCount) packed[i] = args[i];
                else rest.SetValue(args[i], i - fixedCount);
            }
            packed[fixedCount] = rest;
            return packed;
        }
    }
}
