namespace Lanvirex.Application
{
    /// <summary>
    /// Input for converting a material quantity from a source unit to a target unit through the
    /// ERP.
    /// </summary>
    public class CloudUnitConvertInput
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 源计量单位ID
        /// </summary>
        public long SourceUnitId { get; set; }

        /// <summary>
        /// 目标单位ID
        /// </summary>
        public long TargetUnitId { get; set; }

        /// <summary>
        /// 源单位数量
        /// </summary>
        public decimal SourceQty { get; set; }
    }
}
