namespace Lanvirex.Application
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public class ExecResult
    {
        /// <summary>
        /// 是否执行成功
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 数据库记录Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
    }
}
