using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 库存缺货需求表查询参数
    /// </summary>
    public class ProjInventoryShortageReportInput : BasePageInput
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 单据类型（领料单、采购申请单）
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductMaterialNumber { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        public string WorkGroup { get; set; }

        /// <summary>
        /// 用2D1码
        /// </summary>
        public string Bin2D1 { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 创建日期起
        /// </summary>
        public virtual DateTime? DateBegin { get; set; }

        /// <summary>
        /// 创建日期止
        /// </summary>
        public virtual DateTime? DateEnd { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string WhLocNumber { get; set; }
    }

}
