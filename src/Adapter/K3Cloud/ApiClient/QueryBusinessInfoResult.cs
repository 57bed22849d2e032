namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// RationalSaasApi中查询业务对象信息的返回结果
/// </summary>
public class QueryBusinessInfoResult
{
    /// <summary>
    /// 状态
    /// </summary>
    public QueryBusinessInfoInnerResult Result { get; set; }

    /// <summary>
    /// 返回的内部结果信息，实际response返回的数据会封装到该对象当中。
    /// </summary>
    public class QueryBusinessInfoInnerResult
    {
        /// <summary>
        /// 状态
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public FormBusinessInfo NeedReturnData { get; set; }
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    public class ResponseError
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 响应状态
    /// </summary>
    public class ResponseStatus
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 错误
        /// </summary>
        public ResponseError[] Errors { get; set; }

        /// <summary>
        /// 成功实体集合
        /// </summary>
        public string[] SuccessEntitys { get; set; }

        /// <summary>
        /// 成功消息
        /// </summary>
        public string[] SuccessMessages { get; set; }

        /// <summary>
        /// 消息码
        /// </summary>
        public int MsgCode { get; set; }
    }
}
