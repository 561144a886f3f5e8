namespace Partner.Util.Web
{
    /// <summary>
    /// Partner.Util.Web.WebUI
    /// </summary>
    public sealed class WebUI
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        private WebUI()
        {
        }

        /// <summary>
        /// 建立分页条
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        /// <returns>分页条信息</returns>
        public static string GetCommonPagingBar(int curPageIndex, int pageSize, int totalRecord, string clientCallBack)
        {
            return PagingBuilder.CreateCommonPagingBar(curPageIndex, pageSize, totalRecord, clientCallBack);
        }

        /// <summary>
        /// 建立分页条
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        /// <returns>分页条信息</returns>
        public static string GetPagingBar(int curPageIndex, int pageSize, int totalRecord, string clientCallBack)
        {
            return PagingBuilder.CreatePagingBar(curPageIndex, pageSize, totalRecord, clientCallBack);
        }

        /// <summary>
        /// 建立分页条
        /// </summary>
        /// <param name="curPageIndex">当前页索引</param>
        /// <param name="pageSize">每页显示数据条数</param>
        /// <param name="totalRecord">总数据记录条数</param>
        /// <param name="clientCallBack">回调JS，必须通过js将curPageIndex接收</param>
        /// <param name="itemRecord">当前查询出的有效记录数</param>
        /// <returns>分页条信息</returns>
        public static string GetPagingBar(int curPageIndex, int pageSize, int totalRecord, string clientCallBack, int itemRecord)
        {
            if (itemRecord > 0)
            {
                return PagingBuilder.CreatePagingBar(curPageIndex, pageSize, totalRecord, clientCallBack, itemRecord);
            }
            else
                return PagingBuilder.CreatePagingBar(curPageIndex, pageSize, totalRecord, clientCallBack);
        }
    }
}
