/*
 * Declares how fields are paired between a local bill and its scan records for one kind of
 * stock-transfer link. It does this by overriding the base stock-transfer link's key, its source
 * bill type and two field-mapping lists. Mappings pairs a local-bill path with a scan field and
 * marks each pair Head or Detail; SubmitMappings pairs scan fields with fields of the submitted
 * bill. The two lists meet at shared scan field names, so a value that Mappings puts into a scan
 * field such as DestBillType or SrcTaskId reaches the submitted bill only because SubmitMappings
 * names that same scan field. The class holds data only; all behaviour lives in the base class and
 * in whatever reads these lists.
 */
using Lanvirex.Application.Pda.LocalBill.Link;
using System.Collections.Generic;
using Furion.Localization;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD
{
    /// <summary>
    /// The attribute names this class itself as its type and gives 调拨单 as its display text.
    /// </summary>
    [LocalBillLinkMetadata(typeof(LocalBillLinkStkTransfer_SCRKDBD), "调拨单")]
    public class LocalBillLinkStkTransfer_SCRKDBD : _StkTransfer.LocalBillLinkStkTransfer
    {
        /// <summary>
        /// Overrides the base key with this link's own identifier; the ZJDBD subclass overrides it
        /// again, so renaming it here does not change that subclass's key.
        /// </summary>
        public override string Key { get; set; } = "_StkTransfer_SCRKDBD";

        /// <summary>
        /// Holds a single source bill type code, SCRKDBD; the ZJDBD subclass replaces this list
        /// rather than adding to it, so its link lists only ZJDBD.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new() { "SCRKDBD" };

        /// <summary>
        /// Each entry pairs LocalBillFiledName, a path on the local bill, with ScanFiledName, a
        /// field of the scan record. Paths starting with Entries. address fields of each entry row,
        /// and each further dot steps into a nested object; for example, Entries.Material.Number
        /// reaches the Number of each row's Material. One local field may feed several scan fields:
        /// Id fills SrcBillId at Head level and SrcTaskId at Detail level. The ZJDBD subclass
        /// inherits this list unchanged.
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
        {
            new()
            {
                // The first three pairs are the only Head ones, and they take the bill-level
                // BillNo, SrcBillNo and Id. Note that the Head SrcBillNo comes from the local
                // BillNo, while the Detail SrcBillNo further down comes from the local SrcBillNo,
                // so the two scan values can differ.
                LocalBillFiledName = "BillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "SrcBillNo",
                ScanFiledName = "EsSrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Id",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "SrcBillType",
                ScanFiledName = "DestBillType",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Id",
                ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Number",
                ScanFiledName = "MaterialNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Name",
                ScanFiledName = "MaterialName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhArea.Id",
                ScanFiledName = "SrcWhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhArea.Number",
                ScanFiledName = "SrcWhAreaNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhArea.Name",
                ScanFiledName = "SrcWhAreaName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhLoc.Id",
                ScanFiledName = "SrcWhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhLoc.Number",
                ScanFiledName = "SrcWhLocNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhLoc.Name",
                ScanFiledName = "SrcWhLocName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo",
                ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate",
                ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Id",
                ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Number",
                ScanFiledName = "UnitNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Name",
                ScanFiledName = "UnitName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId",
                ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Number",
                ScanFiledName = "OwnerNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Name",
                ScanFiledName = "OwnerName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "SrcBillKey",
                ScanFiledName = "SrcBillKey",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "SrcBillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "SrcBillId",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntryId",
                ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntrySeq",
                ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Id",
                ScanFiledName = "SrcTaskId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.EntryId",
                ScanFiledName = "SrcTaskEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.IsAllowBatchNoReplace",
                ScanFiledName = "IsAllowBatchNoReplace",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
        };

        /// <summary>
        /// Pairs scan fields with fields of the submitted bill. Unlike Mappings, entry fields here
        /// are flat ids, for example Entries.MaterialId rather than Entries.Material.Id, so numbers
        /// and names are not submitted. Traced through both lists, local SrcBillType becomes scan
        /// DestBillType and then the submitted BillType, and local Entries.EntryId becomes
        /// SrcTaskEntryId and then Entries.SrcTaskEntryId. Date, WareHouseId, DestWhAreaId,
        /// DestWhLocId, ExpiryDate and ScanQty are not among the scan fields that Mappings fills.
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
        {
            new()
            {
                // The three Head pairs set the submitted bill's Date, BillType and WarehouseId.
                // The submitted Entries.Qty comes from ScanQty, and Mappings carries no quantity
                // from the local bill at all.
                LocalBillFiledName = "Date",
                ScanFiledName = "Date",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "BillType",
                ScanFiledName = "DestBillType",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "WarehouseId",
                ScanFiledName = "WareHouseId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Entries.MaterialId",
                ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhAreaId",
                ScanFiledName = "SrcWhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhLocId",
                ScanFiledName = "SrcWhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhAreaId",
                ScanFiledName = "DestWhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhLocId",
                ScanFiledName = "DestWhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo",
                ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate",
                ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ExpiryDate",
                ScanFiledName = "ExpiryDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Qty",
                ScanFiledName = "ScanQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.UnitId",
                ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillKey",
                ScanFiledName = "SrcBillKey",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntrySeq",
                ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillId",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntryId",
                ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcTaskId",
                ScanFiledName = "SrcTaskId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcTaskEntryId",
                ScanFiledName = "SrcTaskEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId",
                ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            }
        };
    }
}
