/*
 * Declares the link configuration for the "_StkOutStock" key as property initializers, with no
 * logic of its own. The mappings copy a source bill's head and entry values into PDA scan data,
 * and a quantity calculation works over the source entry quantities. It also sets the detail card
 * shown on the PDA, the barcode fields kept per scan, and the mappings that turn scan data into a
 * bill submitted through StkOutStockService. A dotted name such as "Entries.Material.Id" is a path
 * from the bill into its entry collection and then into a related record.
 */
using Admin.NET.Core;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkOutStock;

public class LocalBillLink_StkOutStock: LocalBillLinkParamBase
{
    /// <summary>
    /// 业务模型
    /// </summary>
    public override string Key { get; set; } = "_StkOutStock";
    
    /// <inheritdoc/>
    public override List<string> SourceBillTypes { get; set; } = new List<string>();

    /// <summary>
    /// 映射
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
    {
        new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Detail },//创建单据时存储目标单据类型下推上一单单据类型
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
 
        //单身 扫码映射 返回给PDA单身的配置模板 供PDA显示
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhLoc.Id", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhLoc.Number", ScanFiledName = "WhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.DestWhLoc.Name", ScanFiledName = "WhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
        
        //原仓库明细
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhArea.Id", ScanFiledName = "SrcWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhArea.Number", ScanFiledName = "SrcWhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhArea.Name", ScanFiledName = "SrcWhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "SrcWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "SrcWhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "SrcWhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
      
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() {LocalBillFiledName = "SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
         new LocalBillLinkMapping() {LocalBillFiledName = "SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() {LocalBillFiledName = "Id", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() {LocalBillFiledName = "Entries.IsAllowBatchNoReplace", ScanFiledName = "IsAllowBatchNoReplace", ScanType = LocalBillLinkMappingScanType.Detail },
    };
    
    /// <summary>
    /// The detail scan field "Qty" is derived from the source entry fields "Entries.Qty" and
    /// "Entries.ExecQty", and both are tagged LocalBillCalcType.Sub. How Sub-tagged fields are
    /// combined is decided by the code that processes CalcMappings, not here. Adding a field to
    /// CalcFieldNames adds it to that calculation for every detail row.
    /// </summary>
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new List<LocalBillQtyCalcMapping>()
    {
        new LocalBillQtyCalcMapping()
        {
            // The "Qty" name is shared with DetailContents, which shows it in column 2 under the
            // "任务数量" title, next to "ScanQty" under "执行数量". BatchNo, WhAreaName and WhLocName fill
            // column 1. What gets submitted and saved per barcode is "ScanQty", through
            // SubmitMappings and BarcodeMappings, not this calculated "Qty". Renaming it here
            // changes only the task quantity and its display.
            ScanFiledName = "Qty",
            ScanType = LocalBillLinkMappingScanType.Detail,
            CalcFieldNames = new List<LocalBillCalcFieldMapping>()
            {
                new LocalBillCalcFieldMapping() {LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub},
                new LocalBillCalcFieldMapping() {LocalBillFiledName = "Entries.ExecQty", CalcType = LocalBillCalcType.Sub},
            }
        }
    };

    /// <inheritdoc />
    public override List<LocalBillContentInfo> DetailContents { get; set; } = new List<LocalBillContentInfo>()
    {
        new() { ScanFiledName = "BatchNo", Title = L.Text["批号"], Col = 1 },
        new() { ScanFiledName = "WhAreaName", Title = L.Text["库区"], Col = 1 },
        new() { ScanFiledName = "WhLocName", Title = L.Text["库位"], Col = 1 },
        new() { ScanFiledName = "Qty", Title =L.Text["任务数量"] , Col = 2 },
        new() { ScanFiledName = "ScanQty", Title =L.Text["执行数量"] , Col = 2 },
    };
    
    /// <inheritdoc />
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new List<LocalBillLinkBarcodeMapping>()
    {
        new LocalBillLinkBarcodeMapping(){ScanBarcodeName = "Id",SaveBarcodeName = "BarcodeId"},
        new LocalBillLinkBarcodeMapping(){ScanBarcodeName = "MaterialId",SaveBarcodeName = "MaterialId"},
        new LocalBillLinkBarcodeMapping(){ScanBarcodeName = "BatchNo",SaveBarcodeName = "BatchNo"},
        new LocalBillLinkBarcodeMapping(){ScanBarcodeName = "ScanQty",SaveBarcodeName = "Qty"},
    };

    /// <inheritdoc />
    public override Type SubmitBillType { get; set; } = typeof(StkOutStockService);

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
    {
        new LocalBillLinkMapping() { LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "CustomerId", ScanFiledName = "CustomerId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "DepartmentId", ScanFiledName = "DepartmentId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },
      
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhAreaId", ScanFiledName = "SrcWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLocId", ScanFiledName = "SrcWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskId", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskEntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.AuxPropValueId", ScanFiledName = "AuxPropValueId", ScanType = LocalBillLinkMappingScanType.Detail },
       
    };
    
    /// <summary>
    /// The "Entries." prefix on every LocalBillFiledName path in Mappings and CalcMappings uses
    /// this same collection name. Keep the prefix and this value in step when renaming.
    /// </summary>
    public override string SourceEntryName { get; set; } = "Entries";
    /// <summary>
    /// SubmitMappings writes into the target bill. Head fields are Date, CustomerId, DepartmentId,
    /// BillType (taken from DestBillType) and WarehouseId (taken from scan field WareHouseId).
    /// Detail fields go under this "Entries" name, with Qty taken from ScanQty and the destination
    /// area and location taken from WhAreaId and WhLocId. The source references copied in by
    /// Mappings pass straight through. For example, an entry with EntryId 57 on a source bill with
    /// Id 12 is submitted with SrcTaskId 12 and SrcTaskEntryId 57.
    /// </summary>
    public override string TargetEntryName { get; set; } = "Entries";
    /// <summary>
    /// BarcodeMappings fills each record in this collection from the scan. The barcode's "Id" is
    /// saved as "BarcodeId", MaterialId and BatchNo keep their names, and the per-barcode "ScanQty"
    /// is saved as "Qty". A barcode scanned with ScanQty 5 is therefore stored with Qty 5, not with
    /// the barcode's own qty shown as "条码数量".
    /// </summary>
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
}
