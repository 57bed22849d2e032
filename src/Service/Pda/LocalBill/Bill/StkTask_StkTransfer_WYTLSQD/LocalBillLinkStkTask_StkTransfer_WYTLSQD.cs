/*
 * Sets up the stock transfer link for source bills of type WYTLSQD by overriding only data on its
 * base class: a key, the accepted source bill types and two lists of field mappings. Mappings
 * pairs fields of the local bill with fields of the scan record, and SubmitMappings pairs scan
 * fields with fields of the bill to be submitted. Each entry is marked Head or Detail. No method
 * is declared here, so all behaviour comes from LocalBillLinkStkTask_StkTransfer and depends on
 * the values set below.
 */
using System.Collections.Generic;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;
using Furion.DependencyInjection;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkTransfer_WYTLSQD
{
    /// <summary>
    /// Inherits all logic from LocalBillLinkStkTask_StkTransfer. The four overrides below replace
    /// its values with ones for this source type. Each one keeps a public setter, so a caller can
    /// still swap a list after construction.
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_WYTLSQD : LocalBillLinkStkTask_StkTransfer
    {
        /// <summary>
        /// Replaces the base key with the suffix of this class name, which ends in the same WYTLSQD
        /// code listed as the source type below.
        /// </summary>
        public override string Key { get; set; } = "StkTask_StkTransfer_WYTLSQD";



        /// <summary>
        /// Holds the single type WYTLSQD. Any type added here would share every mapping in both
        /// lists below.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new List<string>()
        {
            "WYTLSQD"
        };
        /// <summary>
        /// Some local fields feed more than one scan field. SrcBillType fills DestBillType at both
        /// head and detail level. Id fills SrcBillId on the head and SrcTaskId on the detail. The
        /// Entries.SrcWhLoc Id, Number and Name fill both the ShowWhLoc and WhLoc groups. On the
        /// head, BillNo goes to SrcBillNo while the local SrcBillNo goes to EsSrcBillNo, so the
        /// scan's SrcBillNo holds the local bill's own number. Entries with an empty
        /// LocalBillFiledName carry a DefaultValue instead. The ShowWhArea and WhArea groups hold
        /// identical defaults, so editing one group without the other leaves the two sets of area
        /// values different.
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo",ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },



            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName" ,ScanType=LocalBillLinkMappingScanType.Detail},



            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillKey", ScanFiledName = "SrcBillKey",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillNo", ScanFiledName = "SrcBillNo",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillId", ScanFiledName = "SrcBillId",ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq",ScanType=LocalBillLinkMappingScanType.Detail},
             new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcTaskId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcTaskEntryId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.IsAllowBatchNoReplace", ScanFiledName = "IsAllowBatchNoReplace",ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaId",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="628617621168197"},
            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaNumber",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="1D1-100"},
            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "ShowWhAreaName",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="1D1"},



            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "ShowWhLocId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "ShowWhLocNumber",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "ShowWhLocName",ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "WhAreaId",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="628617621168197"},
            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "WhAreaNumber",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="1D1-100"},
            new LocalBillLinkMapping() { LocalBillFiledName = "", ScanFiledName = "WhAreaName",ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="1D1"},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "WhLocId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "WhLocNumber",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "WhLocName",ScanType=LocalBillLinkMappingScanType.Detail},
        };

        /// <summary>
        /// Head entries take Date, DestBillType and WareHouseId from the scan, with DestBillType
        /// landing in BillType. Through Mappings, where DestBillType was filled from SrcBillType,
        /// the source's bill type comes back as the submitted type. Detail targets here use flat
        /// ids such as Entries.MaterialId and Entries.UnitId, with no Number or Name paths.
        /// Quantity comes from ScanQty. SrcTaskId and SrcTaskEntryId carry back the Id and
        /// Entries.EntryId values that Mappings put into those scan fields. SrcWhAreaId,
        /// SrcWhLocId, DestWhAreaId, DestWhLocId and ExpiryDate appear only in this list, so their
        /// scan values must be set after the link.
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping() { LocalBillFiledName = "Date", ScanFiledName = "Date",ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping() { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType",ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping() { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId",ScanType=LocalBillLinkMappingScanType.Head},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId" ,ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhAreaId", ScanFiledName = "SrcWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLocId", ScanFiledName = "SrcWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },



            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "DestWhAreaId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "DestWhLocId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId",ScanType=LocalBillLinkMappingScanType.Detail},
             new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "SrcBillKey",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo",ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId",ScanType=LocalBillLinkMappingScanType.Detail},
         new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId",ScanType=LocalBillLinkMappingScanType.Detail},


            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskId", ScanFiledName = "SrcTaskId",ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskEntryId", ScanFiledName = "SrcTaskEntryId",ScanType=LocalBillLinkMappingScanType.Detail},

            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId",ScanType=LocalBillLinkMappingScanType.Detail},
        };


    }
}
