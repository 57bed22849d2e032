/*
 * Builds barcodes from stock out notice entries and keeps each entry's made quantity in step with
 * the barcodes built for it. Every call takes ComboId pairs, where Id is the notice and EntryId is
 * the entry. New barcodes copy the entry's material, batch, dates, unit, owner and location, and
 * take the notice's warehouse. The quantity on a new barcode and the can-make quantity are both
 * the entry's Qty minus MadeQty, which ReCalcMadeQty rewrites from the base class's barcode
 * totals.
 */
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// Registered under this named key, so the barcode framework resolves this builder by that name for
/// the stkOutNotice function.
/// </summary>
[Injection(Named = "BdBarcodeFuncKey:stkOutNotice")]
public class StkOutNoticeBarcodeBuildService : BdBaseBarcodeBuildService, ITransient
{
    public StkOutNoticeBarcodeBuildService(
        IServiceProvider serviceProvider) : base(serviceProvider) { }

    public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
    {
        List<BdBarcode> result = [];

        // Entries are narrowed to the requested EntryIds and notices to the requested Ids. A
        // notice whose entries are all unrequested still comes back, with an empty Entries list,
        // and yields no barcode.
        var stkOutNotices = BarcodeCodeRuleRep.Context.Queryable<StkOutNotice>()
            .Includes(u => u.Entries.Where(p => comboIds.Select(v => v.EntryId).Contains(p.EntryId)).ToList())
            .IncludeNavCol(false)
            .Where(u => comboIds.Select(v => v.Id).Contains(u.Id))
            .ToList();
        foreach (var stkOutNotice in stkOutNotices)
        {
            foreach (var entry in stkOutNotice.Entries)
            {
                // Qty is the part of the entry not yet covered by barcodes. For example, Qty 10
                // and MadeQty 4 give a barcode for 6. The warehouse comes from the notice header,
                // while area and location come from the entry. Container and batch file are left
                // empty.
                var barcode = new BdBarcode
                {
                    FuncKey = modelKey,
                    SrcBillKey = nameof(StkOutNotice),
                    SrcBillNo = stkOutNotice.BillNo,
                    SrcBillType = stkOutNotice.BillType,
                    SrcBillEntrySeq = entry.Seq,
                    SrcBillId = stkOutNotice.Id,
                    SrcBillEntryId = entry.EntryId,
                    Status = BdBarcodeStatus.Generated,

                    MaterialId = entry.MaterialId,
                    Material = entry.Material,
                    BatchNo = entry.BatchNo,
                    BatchFile = null,
                    ProduceDate = entry.ProduceDate,
                    ExpiryDate = entry.ExpiryDate,
                    Qty = entry.Qty - entry.MadeQty,
                    UnitId = entry.UnitId,
                    Unit = entry.Unit,
                    ContainerId = null,
                    Container = null,
                    OwnerId = entry.OwnerId,
                    Owner = entry.Owner,
                    AuxPropValueId = entry.AuxPropValueId,
                    AuxPropValue = entry.AuxPropValue,
                    WarehouseId = stkOutNotice.WarehouseId,
                    Warehouse = stkOutNotice.Warehouse,
                    WhAreaId = entry.WhAreaId,
                    WhArea = entry.WhArea,
                    WhLocId = entry.WhLocId,
                    WhLoc = entry.WhLoc,
                };

                result.Add(barcode);
            }
        }

        return result;
    }

    public override void ReCalcMadeQty(string modelKey, List<ComboId> comboIds)
    {
        var stkOutNoticeEntries = BarcodeCodeRuleRep.Context.Queryable<StkOutNoticeEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId))
            .ToList();
        var barcodeMadeQtys = GetBarcodeMadeQty(modelKey, comboIds);
        foreach (var entry in stkOutNoticeEntries)
        {
            // A total counts only when both its source bill id matches the entry's Id and its
            // source entry id matches the entry's EntryId.
            var barcodeMadeQty = barcodeMadeQtys.FirstOrDefault(u => u.SrcBillId == entry.Id && u.SrcBillEntryId == entry.EntryId);
            // An entry with no barcode total is reset to 0 instead of keeping its old value.
            entry.MadeQty = barcodeMadeQty?.MadeQty ?? 0;
        }
        // Only MadeQty is written back, so other entry columns loaded here are left as stored.
        BarcodeCodeRuleRep.Context.Updateable(stkOutNoticeEntries)
            .UpdateColumns(u => new { u.MadeQty })
            .ExecuteCommand();
    }

    public override List<(ComboId ComboId, decimal CanMakeQty)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
    {
        var stkOutNoticeEntries = BarcodeCodeRuleRep.Context.Queryable<StkOutNoticeEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId))
            .ToList();
        List<(ComboId ComboId, decimal CanMakeQty)> result = [];
        foreach (var comboId in comboIds)
        {
            // The lookup keeps the caller's order. A comboId with no matching entry is skipped, so
            // the result can be shorter than comboIds.
            var stkOutNoticeEntry = stkOutNoticeEntries.FirstOrDefault(u => u.Id == comboId.Id && u.EntryId == comboId.EntryId!);
            if (stkOutNoticeEntry != null)
            {
                result.Add(new(comboId, stkOutNoticeEntry.Qty - stkOutNoticeEntry.MadeQty));
            }
        }
        return result;
    }
}
