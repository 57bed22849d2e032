/*
 * Audit row for one barcode operation. OpTranId is the operation's transaction number, OpType and
 * OpFuncKey say what was done and from which function, and BarcodeId points to the BarBarcode
 * loaded as BarcodeEntity. Each row stores before and after values side by side, the target bill,
 * and both source and target stock and location as copied id, number and name strings.
 * BarAdjustLog refers to a row through its BarcodeLogId when the operation is rolled back.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码日志：条码的每次出入库或移动一行，记录源与目标仓库仓位、操作前后的数量与在库标记
/// </summary>
[SugarTable("Bar_BarcodeLog", "条码日志")]
public class BarBarcodeLog : EntityTenant
{
    [SugarColumn(ColumnDescription = "操作交易号")]
    public long OpTranId { get; set; }

    [SugarColumn(ColumnDescription = "操作类型")]
    public BarOpType OpType { get; set; }

    [SugarColumn(ColumnDescription = "功能点Key", Length = 128, IsNullable = true)]
    public string OpFuncKey { get; set; }

    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BarBarcode BarcodeEntity { get; set; }

    /// <summary>
    /// The barcode text is stored on the row as well, so it can be read without loading
    /// BarcodeEntity.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    /// <summary>
    /// OriginQty is the quantity before the operation and OpQty the quantity it acted on; neither
    /// is derived from the other here.
    /// </summary>
    [SugarColumn(ColumnDescription = "原数量")]
    public decimal OriginQty { get; set; }

    [SugarColumn(ColumnDescription = "操作数量")]
    public decimal OpQty { get; set; }

    /// <summary>
    /// Each flag pair keeps the prior value (the Origin field) next to the value after the
    /// operation, so the earlier state stays on record after the barcode changes.
    /// </summary>
    [SugarColumn(ColumnDescription = "原是否在库")]
    public bool IsInStockOrigin { get; set; }

    [SugarColumn(ColumnDescription = "是否在库")]
    public bool IsInStock { get; set; }

    [SugarColumn(ColumnDescription = "原是否曾经入库")]
    public bool IsOnceInStockOrigin { get; set; }

    [SugarColumn(ColumnDescription = "是否曾经入库")]
    public bool IsOnceInStock { get; set; }

    /// <summary>
    /// Batch number and dates are written onto the log row itself rather than read through
    /// BarcodeEntity.
    /// </summary>
    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "生产日期", IsNullable = true)]
    public DateTime? ProduceDate { get; set; }

    [SugarColumn(ColumnDescription = "有效期至", IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// The target bill is given by key, Id, entry Id, number and entry sequence, all strings of at
    /// most 64 characters except the 128-character key.
    /// </summary>
    [SugarColumn(ColumnDescription = "目标单据标识", Length = 128, IsNullable = true)]
    public string TargetBillKey { get; set; }

    [SugarColumn(ColumnDescription = "目标单据Id", Length = 64, IsNullable = true)]
    public string TargetBillId { get; set; }

    [SugarColumn(ColumnDescription = "目标单据分录Id", Length = 64, IsNullable = true)]
    public string TargetBillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "目标单据编号", Length = 64, IsNullable = true)]
    public string TargetBillNo { get; set; }

    [SugarColumn(ColumnDescription = "目标单据分录序号", Length = 64, IsNullable = true)]
    public string TargetBillEntrySeq { get; set; }

    /// <summary>
    /// Source side of the move, where ids and numbers allow 64 characters and names 128; the target
    /// fields below use the same limits.
    /// </summary>
    [SugarColumn(ColumnDescription = "源仓库Id", Length = 64, IsNullable = true)]
    public string SourceStockId { get; set; }

    [SugarColumn(ColumnDescription = "源仓库编码", Length = 64, IsNullable = true)]
    public string SourceStockNumber { get; set; }

    [SugarColumn(ColumnDescription = "源仓库名称", Length = 128, IsNullable = true)]
    public string SourceStockName { get; set; }

    [SugarColumn(ColumnDescription = "源仓位Id", Length = 64, IsNullable = true)]
    public string SourceStockLocId { get; set; }

    [SugarColumn(ColumnDescription = "源仓位编码", Length = 64, IsNullable = true)]
    public string SourceStockLocNumber { get; set; }

    [SugarColumn(ColumnDescription = "源仓位名称", Length = 128, IsNullable = true)]
    public string SourceStockLocName { get; set; }

    [SugarColumn(ColumnDescription = "目标仓库Id", Length = 64, IsNullable = true)]
    public string TargetStockId { get; set; }

    [SugarColumn(ColumnDescription = "目标仓库编码", Length = 64, IsNullable = true)]
    public string TargetStockNumber { get; set; }

    [SugarColumn(ColumnDescription = "目标仓库名称", Length = 128, IsNullable = true)]
    public string TargetStockName { get; set; }

    [SugarColumn(ColumnDescription = "目标仓位Id", Length = 64, IsNullable = true)]
    public string TargetStockLocId { get; set; }

    [SugarColumn(ColumnDescription = "目标仓位编码", Length = 64, IsNullable = true)]
    public string TargetStockLocNumber { get; set; }

    [SugarColumn(ColumnDescription = "目标仓位名称", Length = 128, IsNullable = true)]
    public string TargetStockLocName { get; set; }

    /// <summary>条码的物料编码（查询时由 BarcodeEntity 关联得出，不入库）</summary>
    [SugarColumn(IsIgnore = true)]
    public string BarcodeEntityMaterialNumber { get; set; }

    /// <summary>条码的物料名称（同上）</summary>
    [SugarColumn(IsIgnore = true)]
    public string BarcodeEntityMaterialName { get; set; }

    /// <summary>条码的组织编码（同上）</summary>
    [SugarColumn(IsIgnore = true)]
    public string BarcodeEntityOrgNumber { get; set; }
}
