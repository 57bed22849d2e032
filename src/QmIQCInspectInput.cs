using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// Paged search filters for the incoming-material inspection list; paging fields come from
    /// BasePageInput, and a null filter is read as no constraint on that field.
    /// </summary>
    public class QmIQCInspectInput : BasePageInput
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 来料开始日期
        /// </summary>
        public DateTime? DateBegin { get; set; }

        /// <summary>
        /// 来料结束日期
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// 仓位编码
        /// </summary>
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 仓位名称
        /// </summary>
        public string WhLocName { get; set; }

        /// <summary>
        /// 供应商物料编码
        /// </summary>
        public string SupplierPartNumber { get; set; }

        /// <summary>
        /// 检验员
        /// </summary>
        public string InspectorUserName { get; set; }
    }
}
