/*
 * Maps Bd_BatchFileTraceEntry on EntryEntityBase. Each row records one bill line against a batch
 * file: its status, quantity and unit, an optional supplier and customer, the bill's key, number,
 * date, type, line sequence and Ids, an order number and the time the line was created.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 批号追踪分录：一张单据的一行经过该批号（Id 为所属批号档案）
/// </summary>
[SugarTable("Bd_BatchFileTraceEntry", "批号追踪分录")]
public class BdBatchFileTraceEntry : EntryEntityBase
{
    /// <summary>
    /// A column separate from BdBatchFile.BatchStatus, so each entry holds its own status value,
    /// independent of the file's.
    /// </summary>
    [SugarColumn(ColumnDescription = "批号状态")]
    public BdBatchStatus BatchStatus { get; set; }

    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }

    [SugarColumn(ColumnDescription = "单位Id")]
    public long UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }

    [SugarColumn(ColumnDescription = "供应商Id", IsNullable = true)]
    public long? SupplierId { get; set; }

    [SugarColumn(ColumnDescription = "供应商")]
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }

    [SugarColumn(ColumnDescription = "客户Id", IsNullable = true)]
    public long? CustomerId { get; set; }

    [SugarColumn(ColumnDescription = "客户")]
    [Navigate(NavigateType.OneToOne, nameof(CustomerId))]
    public BdCustomer Customer { get; set; }

    /// <summary>
    /// BillKey allows 64 characters, while BdBarcodeLog allows 128 for RelBillKey and SrcBillKey.
    /// </summary>
    [SugarColumn(ColumnDescription = "单据标识", Length = 64, IsNullable = true)]
    public string BillKey { get; set; }

    [SugarColumn(ColumnDescription = "单据编号", Length = 64, IsNullable = true)]
    public string BillNo { get; set; }

    [SugarColumn(ColumnDescription = "单据日期", IsNullable = true)]
    public DateTime? BillDate { get; set; }

    [SugarColumn(ColumnDescription = "单据类型", Length = 64, IsNullable = true)]
    public string BillType { get; set; }

    [SugarColumn(ColumnDescription = "单据分录序号", IsNullable = true)]
    public int? BillEntrySeq { get; set; }

    [SugarColumn(ColumnDescription = "单据Id", IsNullable = true)]
    public long? BillId { get; set; }

    [SugarColumn(ColumnDescription = "单据分录Id", IsNullable = true)]
    public long? BillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "订单编号", Length = 64, IsNullable = true)]
    public string OrderBillNo { get; set; }

    /// <summary>
    /// EntryCreateTime is NOT NULL while BillDate is nullable, so EntryCreateTime is the only date
    /// every row is sure to have.
    /// </summary>
    [SugarColumn(ColumnDescription = "分录创建时间")]
    public DateTime EntryCreateTime { get; set; }
}
