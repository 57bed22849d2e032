using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// Filter criteria for the unpack report; paging fields come from BasePageInput. Each date filter
/// is a nullable Begin/End pair, so either bound may be omitted on its own. Status is an int? here,
/// while the result row uses the StkUnpackStatus enum, so callers pass the enum's numeric value.
/// BillNo, EsBillNo, BarcodeNo and the other text filters are plain strings with no validation in
/// this class.
/// </summary>
public class StkUnpackReportInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 外部单据编号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 单据日期开始
    /// </summary>
    public DateTime? BillDateBegin { get; set; }

    /// <summary>
    /// 单据日期结束
    /// </summary>
    public DateTime? BillDateEnd { get; set; }

    /// <summary>
    /// 拆包日期开始
    /// </summary>
    public DateTime? UnpackDateBegin { get; set; }

    /// <summary>
    /// 拆包日期结束
    /// </summary>
    public DateTime? UnpackDateEnd { get; set; }

    /// <summary>
    /// 容器重置时间开始
    /// </summary>
    public DateTime? ResetTimeBegin { get; set; }

    /// <summary>
    /// 容器重置时间结束
    /// </summary>
    public DateTime? ResetTimeEnd { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 条码编号
    /// </summary>
    public string BarcodeNo { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 容器编码
    /// </summary>
    public string ContainerNumber { get; set; }

    /// <summary>
    /// 客户编码
    /// </summary>
    public string CustomerNumber { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 操作人名称
    /// </summary>
    public string OperatorName { get; set; }

    /// <summary>
    /// 拆包状态
    /// </summary>
    public int? Status { get; set; }
}

/// <summary>
/// One result row of the unpack report, also used as the row type for spreadsheet export. Every Id
/// property is marked IsIgnore, so the export leaves it out while API responses still carry it; the
/// matching number and name columns are what appear in the sheet. Only UnpackDate and ResetTime set
/// an explicit Format and a width of 20, which fits a full "yyyy-MM-dd HH:mm:ss" timestamp such as
/// "2024-03-05 14:07:33" (19 characters). BillDate and CreateTime get the exporter's default date
/// formatting. UnpackDate is not nullable and always has a value, whereas ResetTime may be null.
/// Status is exported as the StkUnpackStatus enum rather than as a raw number.
/// </summary>
public class StkUnpackReportOutput
{
    /// <summary>
    /// 拆包记录Id
    /// </summary>
    [ExporterHeader(DisplayName = "拆包记录Id", IsIgnore = true)]
    public long Id { get; set; }

    /// <summary>
    /// 单据Id
    /// </summary>
    [ExporterHeader(DisplayName = "单据Id", IsIgnore = true)]
    public long? StkOutNoticeId { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>
    [ExporterHeader(DisplayName = "单据编号")]
    public string BillNo { get; set; }

    /// <summary>
    /// 外部单据编号
    /// </summary>
    [ExporterHeader(DisplayName = "外部单据编号")]
    public string EsBillNo { get; set; }

    /// <summary>
    /// 单据日期
    /// </summary>
    [ExporterHeader(DisplayName = "单据日期")]
    public DateTime? BillDate { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }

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
    /// 条码Id
    /// </summary>
    [ExporterHeader(DisplayName = "条码Id", IsIgnore = true)]
    public long? BarcodeId { get; set; }

    /// <summary>
    /// 条码编号
    /// </summary>
    [ExporterHeader(DisplayName = "条码编号")]
    public string BarcodeNo { get; set; }

    /// <summary>
    /// 通知数量
    /// </summary>
    [ExporterHeader(DisplayName = "通知数量")]
    public decimal NoticeQty { get; set; }

    /// <summary>
    /// 拆包数量
    /// </summary>
    [ExporterHeader(DisplayName = "拆包数量")]
    public decimal UnpackQty { get; set; }

    /// <summary>
    /// 单位Id
    /// </summary>
    [ExporterHeader(DisplayName = "单位Id", IsIgnore = true)]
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
    /// 批号
    /// </summary>
    [ExporterHeader(DisplayName = "批号")]
    public string BatchNo { get; set; }

    /// <summary>
    /// 容器Id
    /// </summary>
    [ExporterHeader(DisplayName = "容器Id", IsIgnore = true)]
    public long? ContainerId { get; set; }

    /// <summary>
    /// 容器编码
    /// </summary>
    [ExporterHeader(DisplayName = "容器编码")]
    public string ContainerNumber { get; set; }

    /// <summary>
    /// 仓库Id
    /// </summary>
    [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
    public long? WarehouseId { get; set; }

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
    /// 客户Id
    /// </summary>
    [ExporterHeader(DisplayName = "客户Id", IsIgnore = true)]
    public long? CustomerId { get; set; }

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
    /// 拆包状态
    /// </summary>
    [ExporterHeader(DisplayName = "拆包状态")]
    public StkUnpackStatus Status { get; set; }

    /// <summary>
    /// 操作人Id
    /// </summary>
    [ExporterHeader(DisplayName = "操作人Id", IsIgnore = true)]
    public long? OperatorId { get; set; }

    /// <summary>
    /// 操作人
    /// </summary>
    [ExporterHeader(DisplayName = "操作人")]
    public string OperatorName { get; set; }

    /// <summary>
    /// 拆包日期
    /// </summary>
    [ExporterHeader(DisplayName = "拆包日期", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime UnpackDate { get; set; }

    /// <summary>
    /// 容器重置时间
    /// </summary>
    [ExporterHeader(DisplayName = "容器重置时间", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime? ResetTime { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [ExporterHeader(DisplayName = "备注")]
    public string Memo { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [ExporterHeader(DisplayName = "创建时间")]
    public DateTime? CreateTime { get; set; }
}
