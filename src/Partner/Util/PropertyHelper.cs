using System;
using System.Reflection;

namespace Partner.Util
{
    /// <summary>
    /// Partner.Util.PropertyHelper
    /// 通过反射读取对象的属性值
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// 获取对象指定公共实例属性的值
        /// </summary>
        /// <param name="target">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>属性值；对象为空时返回null</returns>
        public static object GetPropertyValue(object target, string propertyName)
        {
            if (target == null)
            {
                return null;
            }

            PropertyInfo property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanRead)
            {
                throw new ArgumentException(string.Format("类型{0}没有可读取的属性{1}", target.GetType().FullName, propertyName), "propertyName");
            }

            return property.GetValue(target, null);
        }
    }
}
