using System;

namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 系统公告（EA_SystemNews）
    /// </summary>
    public class EnSystemNews
    {
        /// <summary> 编号 </summary>
        public int AutoCode { get; set; }
        /// <summary> 单位 </summary>
        public int CorpID { get; set; }
        /// <summary> 标题 </summary>
        public string Title { get; set; }
        /// <summary> 内容 </summary>
        public string Content { get; set; }
        /// <summary> 发布时间 </summary>
        public DateTime AddTime { get; set; }
        /// <summary> 发布人 </summary>
        public long UserID { get; set; }
        /// <summary> 发布人姓名 </summary>
        public string RealName { get; set; }
        /// <summary> 所属系统 </summary>
        public string SystemCode { get; set; }
    }
}
