/*
 * Supplies a fixed configuration for linking a source bill of type FHTZD to stock-transfer
 * scanning: one key, one accepted source type, and two lists of field pairings. Mappings pair
 * source-bill field paths with scan fields, each marked Head or Detail. SubmitMappings pair scan
 * fields with the fields of the bill that is submitted. Every pairing is plain data set in
 * property initializers, so editing a pairing means editing a string or a scope, not logic.
 */
using System.Collections.Generic;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_FHTZD
{
    /// <summary>
    /// Overrides only property values and declares no methods, so whatever reads these lists and
    /// acts on them is inherited from LocalBillLinkStkTask_StkTransfer. A change here alters which
    /// fields are paired and in which scope, not how pairing is done.
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_FHTZD : LocalBillLinkStkTask_StkTransfer
    {
        /// <summary>
        /// Identifies this link configuration. It repeats the folder and namespace name, so keep it
        /// distinct from the keys of sibling link classes.
        /// </summary>
        public override string Key { get; set; } = "StkTask_StkTransfer_FHTZD";

        /// <summary>
        /// Holds a single entry, so only bills of type "FHTZD" are listed as sources for this link.
        /// Adding a type here applies all of the pairings below to that type as well.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new List<string>() { "FHTZD" };

        /// <summary>
        /// The same scan name can be filled from different source fields depending on scope. At
        /// Head, scan SrcBillNo takes the bill's own BillNo and SrcBillId takes the bill's Id. At
        /// Detail, SrcBillNo and SrcBillId take the bill's SrcBillNo and SrcBillId fields, and the
        /// bill's Id goes to SrcTaskId instead. Some source fields feed several scan fields:
        /// SrcBillType fills DestBillType at both scopes, and Entries.SrcWhLoc fills both the
        /// ShowWhLoc and WhLoc triples. Entries with an empty LocalBillFiledName read no source
        /// field and carry a fixed DefaultValue. The ShowWhArea and WhArea triples use identical
        /// defaults, so edit them together.
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping(){LocalBillFiledName = "BillNo",ScanFiledName = "SrcBillNo",ScanType =LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillNo",ScanFiledName = "EsSrcBillNo",ScanType =LocalBillLinkMappingScanType.Head},

            new LocalBillLinkMapping(){LocalBillFiledName = "Id",ScanFiledName = "SrcBillId",ScanType =LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillType",ScanFiledName = "DestBillType",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillType",ScanFiledName = "DestBillType",ScanType =LocalBillLinkMappingScanType.Head},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Material.Id",ScanFiledName = "MaterialId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Material.Number",ScanFiledName = "MaterialNumber",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Material.Name",ScanFiledName = "MaterialName",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.BatchNo",ScanFiledName = "BatchNo",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.ProduceDate",ScanFiledName = "ProduceDate",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Unit.Id",ScanFiledName = "UnitId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Unit.Number",ScanFiledName = "UnitNumber",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Unit.Name",ScanFiledName = "UnitName",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.OwnerId",ScanFiledName = "OwnerId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Owner.Number",ScanFiledName = "OwnerNumber",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Owner.Name",ScanFiledName = "OwnerName",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillKey",ScanFiledName = "SrcBillKey",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillNo",ScanFiledName = "SrcBillNo",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "SrcBillId",ScanFiledName = "SrcBillId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillEntryId",ScanFiledName = "SrcBillEntryId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillEntrySeq",ScanFiledName = "SrcBillEntrySeq",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Id",ScanFiledName = "SrcTaskId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.EntryId",ScanFiledName = "SrcTaskEntryId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.IsAllowBatchNoReplace",ScanFiledName = "IsAllowBatchNoReplace",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "ShowWhAreaId",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="628617621168197"},
            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "ShowWhAreaNumber",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="1D1-100"},
            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "ShowWhAreaName",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="1D1"},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Id",ScanFiledName = "ShowWhLocId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Number",ScanFiledName = "ShowWhLocNumber",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Name",ScanFiledName = "ShowWhLocName",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "WhAreaId",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="628617621168197"},
            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "WhAreaNumber",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="1D1-100"},
            new LocalBillLinkMapping(){LocalBillFiledName = "",ScanFiledName = "WhAreaName",ScanType =LocalBillLinkMappingScanType.Detail,DefaultValue ="1D1"},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Id",ScanFiledName = "WhLocId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Number",ScanFiledName = "WhLocNumber",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLoc.Name",ScanFiledName = "WhLocName",ScanType =LocalBillLinkMappingScanType.Detail},
        };

        /// <summary>
        /// Runs in the opposite direction to Mappings, with scan fields named on the right feeding
        /// bill fields named on the left. The quantity written to Entries.Qty comes from ScanQty,
        /// not from any source-bill quantity. Ids here are flat paths such as Entries.MaterialId
        /// and Entries.UnitId, while Mappings reads nested ones such as Entries.Material.Id. The
        /// scan name WareHouseId differs in case from the local WarehouseId, and each string is
        /// kept exactly as written. SrcWhAreaId, DestWhAreaId and DestWhLocId are read from scan
        /// fields that Mappings does not fill, and ExpiryDate is likewise not filled by Mappings.
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping(){LocalBillFiledName = "Date",ScanFiledName = "Date",ScanType =LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){LocalBillFiledName = "BillType",ScanFiledName = "DestBillType",ScanType =LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){LocalBillFiledName = "WarehouseId",ScanFiledName = "WareHouseId",ScanType =LocalBillLinkMappingScanType.Head},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.MaterialId",ScanFiledName = "MaterialId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhAreaId",ScanFiledName = "SrcWhAreaId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcWhLocId",ScanFiledName = "SrcWhLocId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.DestWhAreaId",ScanFiledName = "DestWhAreaId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.DestWhLocId",ScanFiledName = "DestWhLocId",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.BatchNo",ScanFiledName = "BatchNo",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.ProduceDate",ScanFiledName = "ProduceDate",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.ExpiryDate",ScanFiledName = "ExpiryDate",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.Qty",ScanFiledName = "ScanQty",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.UnitId",ScanFiledName = "UnitId",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillKey",ScanFiledName = "SrcBillKey",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillNo",ScanFiledName = "SrcBillNo",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillEntrySeq",ScanFiledName = "SrcBillEntrySeq",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillId",ScanFiledName = "SrcBillId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcBillEntryId",ScanFiledName = "SrcBillEntryId",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcTaskId",ScanFiledName = "SrcTaskId",ScanType =LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.SrcTaskEntryId",ScanFiledName = "SrcTaskEntryId",ScanType =LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping(){LocalBillFiledName = "Entries.OwnerId",ScanFiledName = "OwnerId",ScanType =LocalBillLinkMappingScanType.Detail},
        };
    }
}
