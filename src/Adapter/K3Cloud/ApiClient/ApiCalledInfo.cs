namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// 接口调用信息
    /// </summary>
    public class ApiCalledInfo
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public K3CloudAction K3CloudAction { get; set; }
        /// <summary>
        /// 请求内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 返回结果
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 异常
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// 关联的事务Id
        /// </summary>
        public long? RelateTranId { get; set; }
    }
}
