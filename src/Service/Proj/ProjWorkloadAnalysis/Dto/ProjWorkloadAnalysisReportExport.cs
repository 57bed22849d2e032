using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Core.Models;
using Magicodes.IE.Core;

namespace Lanvirex.Application.Service.Proj.ProjWorkloadAnalysis.Dto
{
    /// <summary>
    /// Export row for the workload analysis report, one per user. Each int column counts one
    /// operation type named by its header. SumWorkQty and SUM are decimal totals. The exported
    /// column titles come from DisplayName, so renaming a property does not change the file.
    /// </summary>
    public class ProjWorkloadAnalysisReportExport
    {
        /// <summary>
        /// 操作人
        /// </summary>
        [ExporterHeader(DisplayName = "用户名")]
        public string UserName { get; set; }
        /// <summary>
        /// 收货
        /// </summary>
        [ExporterHeader(DisplayName = "收货")]
        public int SH { get; set; }
        /// <summary>
        /// 上架
        /// </summary>
        [ExporterHeader(DisplayName = "上架")]
        public int SJ { get; set; }
        /// <summary>
        /// 发料调拨
        /// </summary>
        [ExporterHeader(DisplayName = "发料调拨")]
        public int FLDB { get; set; }
        /// <summary>
        /// 委外调拨
        /// </summary>
        [ExporterHeader(DisplayName = "委外调拨")]
        public int WWDB { get; set; }
        /// <summary>
        /// 车间领料
        /// </summary>
        [ExporterHeader(DisplayName = "车间领料")]
        public int CJLL { get; set; }
        /// <summary>
        /// 生产入库调拨
        /// </summary>
        [ExporterHeader(DisplayName = "生产入库调拨")]
        public int SCRKDB { get; set; }
        /// <summary>
        /// 退料调拨
        /// </summary>
        [ExporterHeader(DisplayName = "退料调拨")]
        public int TLDB { get; set; }
        /// <summary>
        /// 直接调拨
        /// </summary>
        [ExporterHeader(DisplayName = "直接调拨")]
        public int ZJDB { get; set; }
        /// <summary>
        /// 其他出库
        /// </summary>
        [ExporterHeader(DisplayName = "其他出库")]
        public int QTCK { get; set; }
        /// <summary>
        /// 成品调拨
        /// </summary>
        [ExporterHeader(DisplayName = "成品调拨")]
        public int CPDB { get; set; }
        /// <summary>
        /// 盘点
        /// </summary>
        [ExporterHeader(DisplayName = "盘点")]
        public int PD { get; set; }

        /// <summary>
        /// 工作量汇总
        /// </summary>
        [ExporterHeader(DisplayName = "工作量汇总")]
        public decimal SumWorkQty { get; set; }

        /// <summary>
        /// 条码汇总数量
        /// </summary>
        [ExporterHeader(DisplayName = "条码汇总数量")]
        public decimal SUM { get; set; }
    }
}
