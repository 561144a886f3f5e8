using System;
using System.Collections;
using System.Data;
using Partner.Util.Generic;

namespace Partner.Util.Web.UI.Controls
{
    /// <summary>
    /// Partner.Util.Web.UI.Controls.ViewRepeater
    /// 以表格输出数据列表：表头行、每个数据项一行、无数据时的提示行，以及表格之后的分页栏
    /// </summary>
    /// <example>
    /// 示例：
    /// <![CDATA[
    /// ViewRepeater vr = new ViewRepeater("vrList", "TableList", "width:100%;");
    /// vr.HeaderMembers = new HeaderColumnParameter[] { new HeaderColumnParameter("名称", "width:50%") };
    /// vr.ItemMembers = new ItemColumnParameter[] { new ItemColumnParameter("Name") };
    /// vr.NullEmptyInfo = "暂无数据";
    /// vr.DataSource = entityList;
    /// vr.DataBind();
    /// Response.Write(vr.ToString());
    /// ]]>
    /// </example>
    public class ViewRepeater : ViewControl
    {
        private const string TAG_NAME = "table";

        private HeaderColumnParameter[] _HeaderMembers;
        private bool _IsPaging;
        private ItemColumnParameter[] _ItemMembers;
        private string _NullEmptyInfo;
        private string _PagingBar = string.Empty;
        private PagingInfoEntity _PagingInfo;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="id">表格ID</param>
        /// <param name="className">类名</param>
        /// <param name="styleValue">样式值</param>
        public ViewRepeater(string id, string className, string styleValue)
        {
            TagName = TAG_NAME;
            if (!string.IsNullOrEmpty(id))
            {
                Attributes.Add("id", id);
            }
            if (!string.IsNullOrEmpty(className))
            {
                Attributes.Add("class", className);
            }
            if (!string.IsNullOrEmpty(styleValue))
            {
                Attributes.Add("style", styleValue);
            }
        }

        /// <summary>
        /// 表头列表
        /// </summary>
        public HeaderColumnParameter[] HeaderMembers
        {
            get { return _HeaderMembers; }
            set { _HeaderMembers = value; }
        }

        /// <summary>
        /// 是否输出分页栏
        /// </summary>
        public bool IsPaging
        {
            get { return _IsPaging; }
            set { _IsPaging = value; }
        }

        /// <summary>
        /// 数据项列列表
        /// </summary>
        public ItemColumnParameter[] ItemMembers
        {
            get { return _ItemMembers; }
            set { _ItemMembers = value; }
        }

        /// <summary>
        /// 无数据时的提示信息
        /// </summary>
        public string NullEmptyInfo
        {
            get { return _NullEmptyInfo; }
            set { _NullEmptyInfo = value; }
        }

        /// <summary>
        /// 分页信息
        /// </summary>
        public PagingInfoEntity PagingInfo
        {
            get { return _PagingInfo; }
            set { _PagingInfo = value; }
        }

        /// <summary>
        /// 构建控件：表头行、数据行或无数据提示行，以及分页栏
        /// </summary>
        protected override void BuildControl()
        {
            ViewControlCollection rows = new ViewControlCollection();
            int itemIndex = 0;

            foreach (object item in GetItems())
            {
                if (_ItemMembers == null)
                {
                    throw new InvalidOperationException("未设置ItemMembers，无法输出数据行");
                }

                ViewRepeaterItemTemplate row = new ViewRepeaterItemTemplate();
                row.Members = _ItemMembers;
                row.CurrentItemIndex = itemIndex++;
                row.DataSource = item;
                row.DataBind();
                rows.Add(row);
            }

            Body.Append(BuildHeaderRow());
            if (rows.Count > 0)
            {
                Body.Append(rows.ToString());
            }
            else if (!string.IsNullOrEmpty(_NullEmptyInfo))
            {
                Body.AppendFormat("\r\n  <tr><td colspan=\"{0}\">{1}</td></tr>", GetColumnCount(), _NullEmptyInfo);
            }
            Body.Append("\r\n");

            _PagingBar = BuildPagingBar();
        }

        /// <summary>
        /// 输出表格与分页栏的HTML文本
        /// </summary>
        /// <returns>HTML文本</returns>
        public override string ToString()
        {
            string table = base.ToString();
            return string.IsNullOrEmpty(_PagingBar) ? table : table + "\r\n" + _PagingBar;
        }

        /// <summary>
        /// 按数据源取得数据项：DataTable取其行，其余可枚举对象（如EntityList）逐项枚举
        /// </summary>
        private IEnumerable GetItems()
        {
            if (DataSource == null)
            {
                return new object[0];
            }
            else if (DataSource is DataTable)
            {
                return ((DataTable)DataSource).Rows;
            }
            else if (DataSource is IEnumerable)
            {
                return (IEnumerable)DataSource;
            }
            throw new FormatException("不支持的数据源格式");
        }

        /// <summary>
        /// 生成表头行，未设置表头时为空
        /// </summary>
        private string BuildHeaderRow()
        {
            if (_HeaderMembers == null || _HeaderMembers.Length == 0)
            {
                return string.Empty;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder("\r\n  <tr>");
            foreach (HeaderColumnParameter header in _HeaderMembers)
            {
                header.DataBind();
                sb.Append("\r\n      ");
                sb.Append(header.ToString());
            }
            sb.Append("\r\n  </tr>");
            return sb.ToString();
        }

        /// <summary>
        /// 表格的列数（表头列数与数据列数的较大者，至少为1）
        /// </summary>
        private int GetColumnCount()
        {
            int headerCount = _HeaderMembers == null ? 0 : _HeaderMembers.Length;
            int itemCount = _ItemMembers == null ? 0 : _ItemMembers.Length;
            return Math.Max(1, Math.Max(headerCount, itemCount));
        }

        /// <summary>
        /// 按分页信息生成分页栏；不分页、无分页信息或无记录时为空
        /// </summary>
        private string BuildPagingBar()
        {
            if (!_IsPaging || _PagingInfo == null || _PagingInfo.PageSize <= 0 || _PagingInfo.TotalRecord <= 0)
            {
                return string.Empty;
            }

            if (_PagingInfo.Type == PagingInfoEntity.PagingType.Common)
            {
                return PagingBuilder.CreateCommonPagingBar(_PagingInfo, _PagingInfo.ClientCallBack);
            }
            else if (_PagingInfo.ItemRecord > 0)
            {
                return PagingBuilder.CreatePagingBar(_PagingInfo, _PagingInfo.ClientCallBack, _PagingInfo.ItemRecord);
            }
            return PagingBuilder.CreatePagingBar(_PagingInfo, _PagingInfo.ClientCallBack);
        }
    }
}
