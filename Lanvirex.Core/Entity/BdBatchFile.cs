/*
 * Maps Bd_BatchFile, the tenant-scoped batch record, with optional dates, supplier, customer,
 * in-stock date, status and memo. TraceEntries loads the BdBatchFileTraceEntry rows through a
 * SqlSugar one-to-many navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 批号档案：物料+批号一条，追踪分录记录经过它的单据
/// </summary>
[SugarTable("Bd_BatchFile", "批号档案")]
public class BdBatchFile : EntityTenant
{
    /// <summary>
    /// BatchNo is NOT NULL and limited to 64 characters, the same length that the barcode and
    /// container logs give their BatchNo.
    /// </summary>
    [SugarColumn(ColumnDescription = "批号", Length = 64)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "生产日期", IsNullable = true)]
    public DateTime? ProduceDate { get; set; }

    [SugarColumn(ColumnDescription = "有效期至", IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }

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

    [SugarColumn(ColumnDescription = "入库日期", IsNullable = true)]
    public DateTime? InStockDate { get; set; }

    [SugarColumn(ColumnDescription = "批号状态")]
    public BdBatchStatus BatchStatus { get; set; }

    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public string Memo { get; set; }

    /// <summary>
    /// The one-to-many key is the child's Id column, matched against this record's key, so a trace
    /// entry holds its owning batch file's key in Id rather than in a separate foreign-key column.
    /// The list stays null unless the query includes it.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(BdBatchFileTraceEntry.Id))]
    public List<BdBatchFileTraceEntry> TraceEntries { get; set; }
}
