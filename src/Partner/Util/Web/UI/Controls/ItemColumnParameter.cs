/*
 * Produces the text of one td cell for a single data item. DataBind computes Value either from the
 * handler delegate or from the named members of the item, then BuildControl appends that value to
 * Body. Members can be read from a DataRow, from any IDataRecord such as a positioned reader, or
 * from any other object through PropertyHelper. The constructors set different combinations of
 * members, handler, format, and style or class attributes.
 */
using System;
using System.Data;
using System.Web;

namespace Partner.Util.Web.UI.Controls
{
    /// <summary>
    /// Repeater列数据参数配置
    /// </summary>
    public class ItemColumnParameter : ColumnParameter
    {
        private const string TAG_NAME = "td";

        /// <summary>
        /// 构造方法
        /// </summary>
        public ItemColumnParameter()
        {
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="handler">列处理方法</param>
        public ItemColumnParameter(ColumnHandler handler)
        {
            Handler = handler;
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 以成员列表初始化对象
        /// </summary>
        /// <param name="members">成员列表</param>
        public ItemColumnParameter(string[] members)
        {
            Members = members;
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="member">成员</param>
        public ItemColumnParameter(string member)
        {
            Members = new string[] { member };
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="members">成员列表</param>
        /// <param name="format">列格式</param>
        public ItemColumnParameter(string[] members, string format)
        {
            // TagName is not set here, but the ColumnParameter constructor has already set it to
            // td.
            Members = members;
            Format = format;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="member">成员</param>
        /// <param name="format">列格式</param>
        public ItemColumnParameter(string member, string format)
        {
            Members = new string[] { member };
            Format = format;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="member">成员</param>
        public ItemColumnParameter(string member, string styleValue, string className)
        {
            Members = new string[] { member };
            SetAttribute(styleValue, className);
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="handler">列处理方法</param>
        /// <param name="styleValue">属性值</param>
        /// <param name="className">类名</param>
        public ItemColumnParameter(ColumnHandler handler, string styleValue, string className)
        {
            Handler = handler;
            SetAttribute(styleValue, className);
            TagName = TAG_NAME;
        }


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="members">成员列表</param>
        public ItemColumnParameter(string[] members, string styleValue, string className)
        {
            Members = members;
            SetAttribute(styleValue, className);
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="members">成员列表</param>
        /// <param name="format">列格式</param>
        public ItemColumnParameter(string[] members, string format, string styleValue, string className)
        {
            Members = members;
            Format = format;
            SetAttribute(styleValue, className);
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="member">成员</param>
        /// <param name="format">列格式</param>
        public ItemColumnParameter(string member, string format, string styleValue, string className)
        {
            Members = new string[] { member };
            Format = format;
            SetAttribute(styleValue, className);
            TagName = TAG_NAME;
        }

        /// <summary>
        /// 构建控件
        /// </summary>
        protected override void BuildControl()
        {
            //以键值对的形式生成内存文本
            Body.Append(Value);
        }

        public override void DataBind()
        {
            // Runs before BuildControl, which only appends to Body.
            base.ClearBody();

            //直接取用指定属性的数据或调用处理方法获取数据
            if (Handler == null)
            {
                // Without a handler, the value comes from the member list.
                Value = GetMembersValue();
            }
            else
            {
                // A handler takes precedence over Members, and its result is not HTML-encoded,
                // unlike member values. With a Format such as <b>{0}</b>, a handler returning 5
                // gives <b>5</b>.
                Value = string.IsNullOrEmpty(Format) ? Handler(DataSource) : string.Format(Format, Handler(DataSource));
            }

            // Builds the cell from the Value just computed.
            BuildControl();
        }

        /// <summary>
        /// 按照成员列表获取数据列
        /// </summary>
        private string GetMembersValue()
        {
            // Reads each named member from DataSource in order, HTML-encoding every value and
            // turning DBNull or null into an empty string.
            string[] values = null;

            if (Members != null && Members.Length > 0)
            {
                values = new string[Members.Length];
                // DataRow is tested before IDataRecord; any other non-null object falls through to
                // property lookup by name.
                if (DataSource is DataRow)
                {
                    DataRow dataRow = (DataRow)DataSource;
                    if (dataRow != null)
                    {
                        for (int i = 0; i < Members.Length; i++)
                        {
                            // Indexing a DataRow by a name its table lacks throws
                            // ArgumentException, so each member must be a column of the row's
                            // table.
                            values[i] = dataRow[Members[i]] != DBNull.Value ? HttpUtility.HtmlEncode(dataRow[Members[i]].ToString()) : string.Empty;
                        }
                    }

                }
                else if (DataSource is IDataRecord)
                {
                    IDataRecord dataRecord = (IDataRecord)DataSource;
                    if (dataRecord != null)
                    {
                        for (int i = 0; i < Members.Length; i++)
                        {
                            values[i] = dataRecord[Members[i]] != DBNull.Value ? HttpUtility.HtmlEncode(dataRecord[Members[i]].ToString()) : string.Empty;
                        }
                    }

                }
                else if (DataSource != null)
                {
                        for (int i = 0; i < Members.Length; i++)
                        {
                            // PropertyHelper resolves the member on the object; a null result
                            // becomes an empty string.
                            object objValue = PropertyHelper.GetPropertyValue(DataSource, Members[i]);
                            values[i] = objValue != null ? HttpUtility.HtmlEncode(objValue.ToString()) : string.Empty;
                        }
                }
            }

            // Without a Format, only the first member's value is returned. With one, all values
            // fill the placeholders: Members First and Last with Format {1}, {0} and values Ann
            // and Lee give Lee, Ann.
            return string.IsNullOrEmpty(Format) ? values[0] : string.Format(Format, values);
        }
  
     
      
    }
}
