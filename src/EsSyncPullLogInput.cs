using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 同步对象拉取日志表输入参数
    /// </summary>
    public class EsSyncPullLogInput : BasePageInput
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
        /// 源单据编号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 目标单据编号
        /// </summary>
        public string TargetBillNo { get; set; }
    }
}
