/*
 * Holds the paging state for a list view: current page index, page size, total record count, an
 * optional client-side callback script, and the style of pager bar to render. Every constructor
 * starts the pager type at PagingCode and then sets only the fields its parameters supply, leaving
 * the rest at zero or null. The total page count is not stored. It is computed on each read from
 * the total and the page size, so changing either property changes it at once.
 */
using System;

namespace Partner.Util.Generic
{
    /// <summary>
    /// Partner.Util.Generic.PagingInfoEntity
    /// </summary>
    public class PagingInfoEntity
    {
        private string _ClientCallBack;
        private int _CurrentPageIndex;
        /// <summary>
        /// Count of records the current query actually returned; set only through the six-argument
        /// constructor or the internal property.
        /// </summary>
        private int _ItemRecord;
        private int _PageSize;
        private int _TotalRecord;
        private PagingType _Type;

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        public PagingInfoEntity()
        {
            // PagingCode is the pager style used whenever no type is passed.
            _Type = PagingType.PagingCode;
        }

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        public PagingInfoEntity(int curPageIndex, int pageSize, int totalRecord)
        {
            _Type = PagingType.PagingCode;
            // The index is stored as given; nothing here checks it against PageTotal.
            _CurrentPageIndex = curPageIndex;
            _PageSize = pageSize;
            _TotalRecord = totalRecord;
        }

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="pagingType">分页栏的类型</param>
        public PagingInfoEntity(int curPageIndex, int pageSize, int totalRecord,PagingType pagingType)
        {
            // The default is assigned first and then replaced by the pagingType argument, so the
            // passed value always wins.
            _Type = PagingType.PagingCode;
            _CurrentPageIndex = curPageIndex;
            _PageSize = pageSize;
            _TotalRecord = totalRecord;
            _Type = pagingType;
        }

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        public PagingInfoEntity(int curPageIndex, int pageSize, int totalRecord, string clientCallBack)
        {
            _Type = PagingType.PagingCode;
            _CurrentPageIndex = curPageIndex;
            _PageSize = pageSize;
            _TotalRecord = totalRecord;
            _ClientCallBack =clientCallBack;
        }

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        /// <param name="pagingType">分页栏的类型</param>
        public PagingInfoEntity(int curPageIndex, int pageSize, int totalRecord, string clientCallBack, PagingType pagingType)
        {
            _Type = PagingType.PagingCode;
            _CurrentPageIndex = curPageIndex;
            _PageSize = pageSize;
            _TotalRecord = totalRecord;
            _ClientCallBack = clientCallBack;
            _Type = pagingType;
        }

        /// <summary>
        /// 构造PagingInfoEntity
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        /// <param name="pagingType">分页栏的类型</param>
        /// <param name="itemRecord">当前查询出的有效记录数</param>
        public PagingInfoEntity(int curPageIndex, int pageSize, int totalRecord, string clientCallBack, PagingType pagingType,int itemRecord)
        {
            _Type = PagingType.PagingCode;
            _CurrentPageIndex = curPageIndex;
            _PageSize = pageSize;
            _TotalRecord = totalRecord;
            _ClientCallBack = clientCallBack;
            _Type = pagingType;
            _ItemRecord = itemRecord;
        }

        /// <summary>
        /// 回调JS，必须通过js将curPageIndex接收
        /// </summary>
        public string ClientCallBack
        {
            get { return _ClientCallBack; }
            set { _ClientCallBack = value; }
        }

        /// <summary>
        /// 当前页索引
        /// </summary>
        public int CurrentPageIndex
        {
            get { return _CurrentPageIndex; }
            set { _CurrentPageIndex = value; }
        }

        /// <summary>
        /// 当前查询出的有效记录数
        /// </summary>
        internal int ItemRecord
        {
            // Internal, so only code in the same assembly can read or change this count.
            get { return _ItemRecord; }
            set { _ItemRecord = value; }
        }

        /// <summary>
        /// 每页显示数据条数
        /// </summary>
        public int PageSize
        {
            get { return _PageSize; }
            set { _PageSize = value; }
        }


        /// <summary>
        /// 总页数
        /// </summary>
        public int PageTotal
        {
            get
            {
                // Rounds up so a partial last page counts as a page. With 25 records and a page
                // size of 10, 25 % 10 is 5, so 25 / 10 + 1 gives 3; with 20 records the remainder
                // is 0 and the result is 2. Zero records give 0 pages, and PageSize must be
                // non-zero or the modulo throws DivideByZeroException.
                if (_TotalRecord % _PageSize != 0)
                {
                    return _TotalRecord / _PageSize + 1;
                }
                else
                    return _TotalRecord / _PageSize;
            }
        }

        /// <summary>
        /// 总数据记录条数
        /// </summary>
        public int TotalRecord
        {
            get { return _TotalRecord; }
            set { _TotalRecord = value; }
        }

        /// <summary>
        /// 分页栏的类型
        /// </summary>
        public PagingType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// 分页栏的类型
        /// </summary>
        public enum PagingType
        {
            /// <summary>
            /// 通用分页
            /// </summary>
            Common,

            /// <summary>
            /// 分页码分页
            /// </summary>
            PagingCode
        }
    }

}
