using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 同步对象推送日志表输入参数
    /// </summary>
    public class EsSyncPushLogInput : BasePageInput
    {
        /// <summary>
        /// 日志单号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string EsType { get; set; }

        /// <summary>
        /// 业务主键
        /// </summary>
        public string BizKey { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 目标单据编号
        /// </summary>
        public string TargetBillNo { get; set; }
    }
}
