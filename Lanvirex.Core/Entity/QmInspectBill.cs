/*
 * An incoming-material inspection bill for a receipt, holding links to a supplier and an owner and
 * its material lines as child entries. SupplierNumber and SupplierName are not stored and are null
 * unless Supplier was loaded.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>来料检验单：按采购入库通知单检验，审核时累加通知单的已检数量</summary>
[SugarTable(null, "来料检验单")]
public class QmInspectBill : BillEntityBase
{
    /// <summary>采购单号（通知单的 NS 单号）</summary>
    public string PurchaseBillNo { get; set; }
    public string InStockBillNo { get; set; }
    public long? SupplierId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string SupplierNumber => Supplier?.Number;
    [SugarColumn(IsIgnore = true)]
    public string SupplierName => Supplier?.Name;
    public long? OwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OwnerId))]
    public BdOwner Owner { get; set; }
    /// <summary>
    /// Loads lines whose Id equals this bill's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(QmInspectBillEntry.Id))]
    public List<QmInspectBillEntry> Entries { get; set; }
}
