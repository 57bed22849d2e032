using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// ERP API调用日志表输入参数
    /// </summary>
    public class ErpCloudApiCallLogInput : BasePageInput
    {
        /// <summary>
        /// 关联业务事务Id
        /// </summary>
        public long? RelateTranId { get; set; }

        /// <summary>
        /// 开始时间开始
        /// </summary>
        public DateTime? BeginTimeBegin { get; set; }

        /// <summary>
        /// 开始时间截止
        /// </summary>
        public DateTime? BeginTimeEnd { get; set; }

        /// <summary>
        /// 结束时间开始
        /// </summary>
        public DateTime? EndTimeBegin { get; set; }

        /// <summary>
        /// 结束时间截止
        /// </summary>
        public DateTime? EndTimeEnd { get; set; }

        /// <summary>
        /// 操作名称
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// 操作参数
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 执行结果
        /// </summary>
        public string Result { get; set; }
    }
}
