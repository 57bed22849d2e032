using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// 条码表输入参数
    /// </summary>
    public class BdBarcodeInput : BasePageInput
    {
        /// <summary>
        /// 容器编号
        /// </summary>
        public string ContainerNumber { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 功能点Key
        /// </summary>
        public string FuncKey { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 制造事务Id
        /// </summary>
        public long? BuildTranId { get; set; }

        /// <summary>
        /// 来源单据号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        public string WhAreaName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string WhLocName { get; set; }

        /// <summary>
        /// 创建时间开始
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }

        /// <summary>
        /// 创建时间截止
        /// </summary>
        public DateTime? CreateTimeEnd { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreateUserName { get; set; }

        /// <summary>
        /// 条码状态
        /// </summary>
        public BdBarcodeStatus? Status { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string SourceBillNo { get; set; }

        /// <summary>
        /// 箱号
        /// </summary>
        public string ParentPackagePackageBarcode { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustomerNumber { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 包装车间ID
        /// </summary>
        public string WorkShopNumber { get; set; }

        /// <summary>
        /// 包装车间名称
        /// </summary>
        public string WorkShopName { get; set; }

        /// <summary>
        /// 拆标签日期开始
        /// </summary>
        public DateTime? SplitBarcodeDateBegin { get; set; }

        /// <summary>
        /// 拆标签日期截止
        /// </summary>
        public DateTime? SplitBarcodeDateEnd { get; set; }

        /// <summary>
        /// 拆标签人
        /// </summary>
        public string SplitUserName { get; set; }

        /// <summary>
        /// 创建人账号
        /// </summary>
        public string CreateUserAccount { get; set; }
    }
}
