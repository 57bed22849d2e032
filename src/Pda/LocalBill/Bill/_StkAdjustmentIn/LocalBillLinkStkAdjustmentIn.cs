/*
 * Describes how the scanned fields of a stock adjustment map onto the StkAdjustment entity when it
 * is submitted, for the inbound variant. Head entries copy values from the scan header onto the
 * bill header. Detail entries copy per-line scan values onto each element of Entries. The class
 * inherits its behaviour from the stock adjustment link and replaces only its key and its mapping
 * list, so everything else comes from the base class.
 */
using Admin.NET.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;

/// 此方法对应入库单的判断，库存调整单不是入库单，因此要重新一条入库扫描逻辑
namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustmentIn;

/// <summary>
/// Inherits the stock adjustment link and changes only its identifier and its submit mappings. No
/// quantity sign change happens here. By contrast, the outbound model negates Qty in its own
/// SetSubmitObj.
/// </summary>
public class LocalBillLinkStkAdjustmentIn: _StkAdjustment.LocalBillLinkStkAdjustment
{
    /// <summary>
    /// Replaces the inherited Key with this variant's own identifier. Because the property has a
    /// setter, it can still be reassigned after construction.
    /// </summary>
    public override string Key { get; set; } = "_StkAdjustmentIn";

    /// <summary>
    /// The initializer builds a new list for each instance, so changing one instance's mappings
    /// does not affect another. Head mappings name a StkAdjustment property directly. Detail
    /// mappings prefix the entry property with "Entries.", so each scanned line fills the matching
    /// field of one StkAdjustmentEntry. The scan-side names do not always match the entity names.
    /// DestBillType feeds BillType, WareHouseId (different casing) feeds WarehouseId,
    /// NewDepartmentId feeds StockDepartmentId, and ScanQty feeds Entries.Qty. A scanned quantity
    /// of 3 therefore lands as Qty 3 on the entry.
    /// </summary>
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } =
        new() //save mapping
        {
            new LocalBillLinkMapping()
            {
                // The entity side uses nameof, so renaming a StkAdjustment or StkAdjustmentEntry
                // property updates these names at compile time. The scan side of most head entries
                // is a plain string, so it must be kept in step with the scan data's field names
                // by hand. If either name is misspelled, the compiler will not catch it.
                LocalBillFiledName = nameof(StkAdjustment.Date),
                ScanFiledName = "Date",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.CustomerId),
                ScanFiledName = "CustomerId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.DepartmentId),
                ScanFiledName = "DepartmentId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.BillType),
                ScanFiledName = "DestBillType",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.WarehouseId),
                ScanFiledName = "WareHouseId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.SupplierId),
                ScanFiledName = "SupplierId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.StockDepartmentId),
                ScanFiledName = "NewDepartmentId",
                ScanType = LocalBillLinkMappingScanType.Head
            },

            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.StorageType),
                ScanFiledName = "StorageType",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.InventoryDirection),
                ScanFiledName = "InventoryDirection",
                ScanType = LocalBillLinkMappingScanType.Head
            },

            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".MaterialId",
                ScanFiledName = nameof(StkAdjustmentEntry.MaterialId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".WhAreaId",
                ScanFiledName = nameof(StkAdjustmentEntry.WhAreaId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".WhLocId",
                ScanFiledName = nameof(StkAdjustmentEntry.WhLocId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".BatchNo",
                ScanFiledName = nameof(StkAdjustmentEntry.BatchNo),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".ProduceDate",
                ScanFiledName = nameof(StkAdjustmentEntry.ProduceDate),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".ExpiryDate",
                ScanFiledName = nameof(StkAdjustmentEntry.ExpiryDate),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".Qty",
                ScanFiledName = "ScanQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".UnitId",
                ScanFiledName = nameof(StkAdjustmentEntry.UnitId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcBillKey",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcBillKey),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcBillNo",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcBillNo),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcBillEntrySeq",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcBillEntrySeq),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcBillId",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcBillId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcBillEntryId",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcBillEntryId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcTaskId",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcTaskId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".SrcTaskEntryId",
                ScanFiledName = nameof(StkAdjustmentEntry.SrcTaskEntryId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".OwnerId",
                ScanFiledName = nameof(StkAdjustmentEntry.OwnerId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = nameof(StkAdjustment.Entries) + ".AuxPropValueId",
                ScanFiledName = nameof(StkAdjustmentEntry.AuxPropValueId),
                ScanType = LocalBillLinkMappingScanType.Detail
            },
        };
}
