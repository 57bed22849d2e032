/*
 * Carries one barcode record out as a query result and as a spreadsheet row via Magicodes
 * ExporterHeader attributes. Each attributed property becomes a column titled by its DisplayName
 * unless IsIgnore is true, which hides the internal Id fields while their codes and names still
 * export. LastPrintTime, CreateTime and SplitBarcodeDate export 20 wide as yyyy-MM-dd HH:mm:ss.
 * UnitId, ContainerId, OwnerId, WarehouseId, SupplierId and CustomerId are non-nullable long and
 * default to 0 when unset, whereas WhAreaId and WhLocId are nullable and WorkShopId is a string.
 */
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// 条码表输出参数
    /// </summary>
    public class BdBarcodeOutput
    {
        /// <summary>
        /// 条码Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "条码Id")]
        public long Id { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [ExporterHeader(DisplayName = "条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 功能点Key
        /// </summary>
        [ExporterHeader(DisplayName = "功能点Key")]
        public string FuncKey { get; set; }

        /// <summary>
        /// 来源单据标识
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据标识")]
        public string SrcBillKey { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据编号")]
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 来源单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录序号")]
        public int? SrcBillEntrySeq { get; set; }

        /// <summary>
        /// 来源单据Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源单据Id")]
        public long? SrcBillId { get; set; }

        /// <summary>
        /// 来源单据分录Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源单据分录Id")]
        public long? SrcBillEntryId { get; set; }

        /// <summary>
        /// 条码状态
        /// </summary>
        [ExporterHeader(DisplayName = "条码状态")]
        public BdBarcodeStatus Status { get; set; }

        /// <summary>
        /// 条码有效期至
        /// </summary>
        [ExporterHeader(DisplayName = "条码有效期至")]
        public DateTime? BarcodeExpiryDate { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
        public long? MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称")]
        public string MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位Id")]
        public long UnitId { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// 容器Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "容器Id")]
        public long ContainerId { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "容器编码")]
        public string ContainerNumber { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位Id")]
        public long OwnerId { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        [ExporterHeader(DisplayName = "货主编码")]
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        [ExporterHeader(DisplayName = "货主名称")]
        public string OwnerName { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "仓库Id")]
        public long WarehouseId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称")]
        public string WarehouseName { get; set; }

        /// <summary>
        /// 库区Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "库区Id")]
        public long? WhAreaId { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "库区编码")]
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "库区名称")]
        public string WhAreaName { get; set; }

        /// <summary>
        /// 库位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "库位Id")]
        public long? WhLocId { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "库位编码")]
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "库位名称")]
        public string WhLocName { get; set; }

        /// <summary>
        /// 最后执行单据标识
        /// </summary>
        [ExporterHeader(DisplayName = "最后执行单据标识")]
        public string LastExecBillKey { get; set; }

        /// <summary>
        /// 最后执行单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "最后执行单据编号")]
        public string LastExecBillNo { get; set; }

        /// <summary>
        /// 最后执行单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "最后执行单据类型")]
        public string LastExecBillType { get; set; }

        /// <summary>
        /// 最后执行单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "最后执行单据分录序号")]
        public int? LastExecBillEntrySeq { get; set; }

        /// <summary>
        /// 最后执行单据Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "最后执行单据Id")]
        public long? LastExecBillId { get; set; }

        /// <summary>
        /// 最后执行单据分录Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "最后执行单据分录Id")]
        public long? LastExecBillEntryId { get; set; }

        /// <summary>
        /// 最后打印时间
        /// </summary>
        [ExporterHeader(DisplayName = "最后打印时间", Width = 20, Format = "yyyy-MM-dd HH:mm:ss")]
        public DateTime? LastPrintTime { get; set; }

        /// <summary>
        /// 已打印数量
        /// </summary>
        [ExporterHeader(DisplayName = "已打印数量")]
        public int PrintedQty { get; set; }

        /// <summary>
        /// 最后打印者名称
        /// </summary>
        [ExporterHeader(DisplayName = "最后打印者名称")]
        public string LastPrintUserName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间", Width = 20, Format = "yyyy-MM-dd HH:mm:ss")]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [ExporterHeader(DisplayName = "创建人")]
        public string CreateUserName { get; set; }

        /// <summary>
        /// 供应商Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "供应商Id")]
        public long SupplierId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [ExporterHeader(DisplayName = "供应商编码")]
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [ExporterHeader(DisplayName = "供应商名称")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据编号")]
        public string SourceBillNo { get; set; }

        /// <summary>
        /// 箱号
        /// </summary>
        [ExporterHeader(DisplayName = "箱号")]
        public string ParentPackagePackageBarcode { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "客户Id")]
        public long CustomerId { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [ExporterHeader(DisplayName = "客户编码")]
        public string CustomerNumber { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [ExporterHeader(DisplayName = "客户名称")]
        public string CustomerName { get; set; }

        /// <summary>
        /// 生产车间Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "生产车间Id")]
        public string WorkShopId { get; set; }

        /// <summary>
        /// 生产车间编码
        /// </summary>
        [ExporterHeader(DisplayName = "生产车间编码")]
        public string WorkShopNumber { get; set; }

        /// <summary>
        /// 生产车间名称
        /// </summary>
        [ExporterHeader(DisplayName = "生产车间名称")]
        public string WorkShopName { get; set; }

        /// <summary>
        /// 拆标签人
        /// </summary>
        [ExporterHeader(DisplayName = "拆标签人")]
        public string SplitUserName { get; set; }

        /// <summary>
        /// Unlike the properties around it, CreateUserAccount carries no ExporterHeader attribute,
        /// so no display name, width or format is set for it here; it pairs with the
        /// CreateUserAccount filter on BdBarcodeInput, while CreateUserName is the exported creator
        /// column.
        /// </summary>
        public string CreateUserAccount { get; set; }

        /// <summary>
        /// 拆标签日期
        /// </summary>
        [ExporterHeader(DisplayName = "拆标签日期", Width = 20, Format = "yyyy-MM-dd HH:mm:ss")]
        public DateTime? SplitBarcodeDate { get; set; }
    }
}
