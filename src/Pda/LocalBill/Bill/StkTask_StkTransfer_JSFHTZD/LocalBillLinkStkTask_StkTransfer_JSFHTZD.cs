/*
 * Configures a link between a local bill and the scan side of a stock transfer task for source
 * bills of type JSFHTZD, by overriding settings of the inherited LocalBillLinkStkTask_StkTransfer.
 * No method is overridden, so everything specific here is data: a key, the accepted source bill
 * types, and two lists that pair local bill field paths with scan field names. Mappings covers
 * fields filled when a source bill is loaded for scanning, and SubmitMappings covers fields
 * carried into the submitted bill. Any behaviour that consumes these lists comes from the base
 * class.
 */
using Lanvirex.Application;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_JSFHTZD;
/// <summary>
/// Derives from the generic stock transfer link and only replaces property values. Every overridden
/// property keeps a public setter, so callers can still replace a whole list after construction.
/// Editing an entry in place changes only that instance's list, because each initializer builds a
/// new list per object.
/// </summary>
public class LocalBillLinkStkTask_StkTransfer_JSFHTZD : LocalBillLinkStkTask_StkTransfer
{
/// <summary>
/// Identifies this link configuration. It is composed of the base task name, the transfer name and
/// the source bill type, so a lookup must use this exact string.
/// </summary>
public override string Key { get; set; } = "StkTask_StkTransfer_JSFHTZD";

/// <summary>
/// Holds exactly one source bill type, which is the same code that closes the key. To accept
/// another source type, add its code here and check that the mappings still fit that bill's fields.
/// </summary>
public override List<string> SourceBillTypes { get; set; } = new() { "JSFHTZD" };

//大部分情况下只用修改映射关系表
public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
{
new()
{
// In each entry, a local bill field path is paired with a scan field name. ScanType chooses
// whether the scan field is on the head or on each detail line. Paths beginning with "Entries."
// address fields of an entry row. Dotted paths such as Material.Id reach nested objects. One local
// field can feed several scan fields: for example, Id becomes SrcBillId on the head and SrcTaskId
// on each detail line, and SrcWhLoc fills both the ShowWhLoc and WhLoc triplets. Entries with an
// empty local field name supply only a DefaultValue, so the area id, number and name triplets are
// the same for every line.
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
LocalBillFiledName = "SrcBillType",
ScanFiledName = "DestBillType",
ScanType = LocalBillLinkMappingScanType.Head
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
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "ShowWhAreaId",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "628617621168197" //库位1D1编号N01-1D1-100
},
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "ShowWhAreaNumber",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "1D1-100" //库位1D1编号N01-1D1-100
},
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "ShowWhAreaName",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "1D1" //库位1D1名称1D1
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Id",
ScanFiledName = "ShowWhLocId",
ScanType = LocalBillLinkMappingScanType.Detail
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Number",
ScanFiledName = "ShowWhLocNumber",
ScanType = LocalBillLinkMappingScanType.Detail
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Name",
ScanFiledName = "ShowWhLocName",
ScanType = LocalBillLinkMappingScanType.Detail
},
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "WhAreaId",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "628617621168197" //库位1D1编号N01-1D1-100
},
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "WhAreaNumber",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "1D1-100" //库位1D1编号N01-1D1-100
},
new()
{
//暂时写死取N01仓库映射的库位
LocalBillFiledName = "",
ScanFiledName = "WhAreaName",
ScanType = LocalBillLinkMappingScanType.Detail,
DefaultValue = "1D1" //库位1D1名称1D1
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Id",
ScanFiledName = "WhLocId",
ScanType = LocalBillLinkMappingScanType.Detail
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Number",
ScanFiledName = "WhLocNumber",
ScanType = LocalBillLinkMappingScanType.Detail
},
new()
{
LocalBillFiledName = "Entries.SrcWhLoc.Name",
ScanFiledName = "WhLocName",
ScanType = LocalBillLinkMappingScanType.Detail
},
};

//大部分情况下只用修改映射关系表
public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
{
new()
{
// Works in the opposite sense: scan-side values are paired with fields of the bill being
// submitted. Names do not always match. For example, the scan field ScanQty goes to Entries.Qty,
// and WareHouseId, with different casing, goes to WarehouseId. The source and task ids collected
// by the first list appear here again per entry, which keeps each submitted line tied to its
// source entry. Unlike the first list, both source and destination area and location ids are
// listed, along with ExpiryDate.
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
},
};
}
