namespace Lanvirex.Application
{
    /// <summary>
    /// 同步对象推送日志表输出参数
    /// </summary>
    public class EsSyncPushLogOutput
    {
        /// <summary>
        /// 日志Id
        /// </summary>
        public long Id { get; set; }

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
        /// 源单据编号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 请求参数
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 返回消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 操作是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 目标单据Id
        /// </summary>
        public string TargetBillId { get; set; }

        /// <summary>
        /// 目标单据编号
        /// </summary>
        public string TargetBillNo { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string CreateUserName { get; set; }
    }
}
