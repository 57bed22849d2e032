/*
 * Builds barcodes for stock receive bill entries and keeps each entry's MadeQty in step with the
 * barcodes already made. The class is registered under a name joined from the BdBarcodeFuncKey
 * type name and its stkReceive member, so it can be resolved by barcode function key. All three
 * overrides take ComboId pairs of bill Id and EntryId and query through the inherited
 * BarcodeCodeRuleRep context. The remaining quantity, Qty minus MadeQty, sets both the quantity of
 * a new barcode and the reported can-make quantity.
 */
using Furion.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;
[Injection(Named = $"{nameof(BdBarcodeFuncKey)}:{nameof(BdBarcodeFuncKey.stkReceive)}")]
public class StkReceiveBarcodeBuildService : BdBaseBarcodeBuildService, ITransient, IPrivateDependency
{
    public StkReceiveBarcodeBuildService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
    {
        List<BdBarcode> result = [];

        // The entry filter checks only EntryId, not the paired bill Id, so an entry loads when its
        // EntryId appears in any pair; bills are filtered by Id separately.
        var srcBills = BarcodeCodeRuleRep.Context.Queryable<StkReceive>()
            .Includes(u => u.Entries.Where(p => comboIds.Select(v => v.EntryId).Contains(p.EntryId)).ToList())
            .IncludeNavCol(false)
            .Where(u => comboIds.Select(v => v.Id).Contains(u.Id))
            .ToList();

        foreach (var item in srcBills)
        {
            foreach (var entry in item.Entries)
            {
                // One barcode is made per loaded entry. The warehouse comes from the bill header,
                // while area, owner and batch come from the entry; location, container and batch
                // file stay empty. Qty is the unmade remainder, for example Qty 10 with MadeQty 4
                // gives 6.
                BdBarcode barcode = new()
                {
                    FuncKey = modelKey,
                    SrcBillKey = nameof(StkReceive),
                    SrcBillNo = item.BillNo,
                    SrcBillType = item.BillType,
                    SrcBillEntrySeq = entry.Seq,
                    SrcBillId = item.Id,
                    SrcBillEntryId = entry.EntryId,
                    Status = BdBarcodeStatus.未使用,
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
                    WarehouseId = item.WarehouseId,
                    Warehouse = item.Warehouse,
                    WhAreaId = entry.WhAreaId,
                    WhArea = entry.WhArea,
                    WhLocId = null,
                    WhLoc = null,
                };

                result.Add(barcode);
            }
        }

        return result;
    }

    public override void ReCalcMadeQty(string modelKey, List<ComboId> comboIds)
    {
        var entries = BarcodeCodeRuleRep.Context.Queryable<StkReceiveEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId))
            .ToList();

        // Made quantities come from existing barcodes and are matched below on both bill Id and
        // entry Id.
        var madeQtyList = GetBarcodeMadeQty(modelKey, comboIds);

        foreach (var item in entries)
        {
            var madeQty = madeQtyList.FirstOrDefault(u => u.SrcBillId == item.Id && u.SrcBillEntryId == item.EntryId);
            // An entry with no matching barcode total is reset to 0 rather than left unchanged.
            item.MadeQty = madeQty?.MadeQty ?? 0;
        }

        // Only MadeQty is written back, so the entry's other columns keep their stored values.
        BarcodeCodeRuleRep.Context.Updateable(entries)
            .UpdateColumns(u => new { u.MadeQty })
            .ExecuteCommand();
    }

    public override List<(ComboId ComboId, decimal CanMakeQty)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
    {
        var entries = BarcodeCodeRuleRep.Context.Queryable<StkReceiveEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId))
            .ToList();

        List<(ComboId ComboId, decimal CanMakeQty)> result = [];

        foreach (var comboId in comboIds)
        {
            // A match needs both Id and EntryId; pairs with no such entry are left out, so the
            // result can be shorter than comboIds.
            StkReceiveEntry? entry = entries.FirstOrDefault(u => u.Id == comboId.Id && u.EntryId == comboId.EntryId);

            if (entry != null)
            {
                result.Add((comboId, entry.Qty - entry.MadeQty));
            }
        }

        return result;
    }
}
