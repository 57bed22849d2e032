namespace Lanvirex.Application
{
    /// <summary>
    /// MaterialId and SupplierId are non-nullable, so an omitted value binds as zero instead of
    /// null, whereas the report and defect filters can be left unset.
    /// </summary>
    public class QmReportDefectiveImageInput
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 供应商客户
        /// </summary>
        public long SupplierId { get; set; }

        /// <summary>
        /// 检验报告
        /// </summary>
        public long? InspectionReportId { get; set; }
        
        /// <summary>
        /// 是否不良
        /// </summary>
        public bool? IsDefective { get; set; }
    }
}
