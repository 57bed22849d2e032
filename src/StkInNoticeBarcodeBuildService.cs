/*
 * Builds barcode records for selected stock-in notice entries and keeps each entry's made quantity
 * in step with its barcodes. Every selection is a ComboId list, where each ComboId pairs a header
 * Id with an EntryId. All queries and updates go through BarcodeCodeRuleRep.Context. Both
 * CreateNewBarcodes and GetCanMakeQty compute the remaining quantity as Qty minus MadeQty.
 * ReCalcMadeQty rewrites MadeQty from the barcode totals.
 */
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// The named key lets callers resolve this implementation by its barcode function key.
/// </summary>
[Injection(Named = "BdBarcodeFuncKey:stkInNotice")]
public class StkInNoticeBarcodeBuildService : BdBaseBarcodeBuildService, ITransient, IPrivateDependency
{
    public StkInNoticeBarcodeBuildService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
    {
        var res = new List<BdBarcode>();

        // Loads only the selected headers, and for each one only the child entries whose EntryId
        // is among the selected entry ids.
        var orders = BarcodeCodeRuleRep.Context.Queryable<StkInNotice>()
            .Includes(u => u.Entries.Where(p => comboIds.Select(v => v.EntryId).Contains(p.EntryId)).ToList())
            .IncludeNavCol(false)
            .Where(u => comboIds.Select(v => v.Id).Contains(u.Id))
            .ToList();

        foreach (var order in orders)
        {
            foreach (var entry in order.Entries)
            {
                // The warehouse comes from the header and the area from the entry. The location
                // and the container start empty.
                var item = new BdBarcode
                {
                    FuncKey = modelKey,
                    SrcBillKey = nameof(StkInNotice),
                    SrcBillNo = order.BillNo,
                    SrcBillType = order.BillType,
                    SrcBillEntrySeq = entry.Seq,
                    SrcBillId = order.Id,
                    SrcBillEntryId = entry.EntryId,
                    Status = BdBarcodeStatus.待打印,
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
                    WarehouseId = order.WarehouseId,
                    Warehouse = order.Warehouse,
                    WhAreaId = entry.WhAreaId,
                    WhArea = entry.WhArea,
                    WhLocId = null,
                    WhLoc = null,

                    //单据来源代码
                    SrcEsBillNo = order.EsBillNo,
                    SrcNsBillNo = order.NsBillNo,
                };

                res.Add(item);
            }
        }

        return res;
    }

    public override void ReCalcMadeQty(string modelKey, List<ComboId> comboIds)
    {
        var entries = BarcodeCodeRuleRep.Context.Queryable<StkInNoticeEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId)).ToList();

        // Gets the per-bill, per-entry made totals that the base class computes from existing
        // barcodes.
        var barcodeMadeQty = GetBarcodeMadeQty(modelKey, comboIds);

        foreach (var entry in entries)
        {
            var material = barcodeMadeQty.FirstOrDefault(u => u.SrcBillId == entry.Id && u.SrcBillEntryId == entry.EntryId);
            // An entry with no matching barcode total is reset to zero rather than left at its old
            // value.
            entry.MadeQty = material?.MadeQty ?? decimal.Zero;
        }

        // Writes only MadeQty, so the other entry columns stay as they are in the database.
        BarcodeCodeRuleRep.Context.Updateable(entries).UpdateColumns(u => new { u.MadeQty, }).ExecuteCommand();
    }

    public override List<(ComboId ComboId, decimal CanMakeQty)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
    {
        var entries = BarcodeCodeRuleRep.Context.Queryable<StkInNoticeEntry>()
            .Where(u => comboIds.Select(p => p.EntryId).Contains(u.EntryId)).ToList();

        var res = new List<(ComboId comboId, decimal canMakeQty)>();
        foreach (var comboId in comboIds)
        {
            // A ComboId with no matching header and entry pair adds nothing, so the result can be
            // shorter than the input.
            var entry = entries.FirstOrDefault(u => u.Id == comboId.Id && u.EntryId == comboId.EntryId);
            if (entry != null)
            {
                res.Add((comboId, entry.Qty - entry.MadeQty));
            }
        }

        return res;
    }
}
