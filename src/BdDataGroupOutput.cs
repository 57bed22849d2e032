namespace Lanvirex.Application
{
    /// <summary>
    /// 数据组参数
    /// </summary>
    public class BdDataGroupOutput
    {
        /// <summary>
        /// 数据组编码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 数据组名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 租户Id
        /// </summary>
        public long? TenantId { get; set; }

        /// <summary>
        /// 数据组Id
        /// </summary>
        public long Id { get; set; }
    }
}
