/*
 * Configures a link from a scanned source bill (one of two source type codes) to a receipt
 * submitted through StkReceiveService, using only data and no logic of its own. Mappings copy
 * source fields into scan fields, at head or detail level, and CalcMappings derive the detail Qty.
 * DetailContents choose what the device shows, and BarcodeMappings choose what is saved for each
 * printed barcode. SubmitMappings then build the head and detail fields that are handed to the
 * submit type. Each list is created by a property initializer, so every instance starts with its
 * own lists, which callers may replace.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive
{
    public class LocalBillLinkStkInNotice_StkReceive : LocalBillLinkParamBase
    {
        /// <summary>
        /// 源单识别码
        /// </summary>
        public override string Key { get; set; } = "StkInNotice_StkReceive";
        /// <summary>
        /// 源单类型(入库通知单、采购订单)
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new List<string>()
        {
            "SLTZD",
            "CGDD"
        };
        /// <summary>
        /// 源单与本地单据映射字段
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {

            new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "StkInNotice.Supplier.Id", ScanFiledName = "SupplierId",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "StkInNotice.Supplier.Number", ScanFiledName = "SupplierNumber",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "StkInNotice.Supplier.Name", ScanFiledName = "SupplierName",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.StackingLayers", ScanFiledName = "MaterialStackingLayers",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.WhArea.Id", ScanFiledName = "WhAreaId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.WhArea.Number", ScanFiledName = "WhAreaNumber",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.WhArea.Name", ScanFiledName = "WhAreaName",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName",ScanType=LocalBillLinkMappingScanType.Detail },

            new LocalBillLinkMapping() { LocalBillFiledName = "BillType", ScanFiledName = "SrcBillKey",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Seq", ScanFiledName = "SrcBillEntrySeq",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcBillEntryId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber",ScanType=LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName",ScanType=LocalBillLinkMappingScanType.Detail },

            new LocalBillLinkMapping() { LocalBillFiledName = "SupplierId", ScanFiledName = "SupplierId",ScanType=LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = "Supplier.Number", ScanFiledName = "SupplierNumber" ,ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping() { LocalBillFiledName = "Supplier.Name", ScanFiledName = "SupplierName" ,ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping() { LocalBillFiledName = "EsBillNo", ScanFiledName = "NoticeEsBillNo",ScanType=LocalBillLinkMappingScanType.Detail },
           new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "NoticeBillNo",ScanType=LocalBillLinkMappingScanType.Detail },
        };
        /// <summary>
        /// 本地单据计算(扫描字段与关系字段映射)
        /// </summary>
        public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new List<LocalBillQtyCalcMapping>()
        {
            new LocalBillQtyCalcMapping() { ScanFiledName = "Qty", ScanType=LocalBillLinkMappingScanType.Detail,CalcFieldNames=new List<LocalBillCalcFieldMapping>()
            {
                new LocalBillCalcFieldMapping() {LocalBillFiledName = "Entries.Qty", CalcType=LocalBillCalcType.Sub},
                new LocalBillCalcFieldMapping() { LocalBillFiledName = "Entries.ReceiveQty", CalcType=LocalBillCalcType.Sub},
            }},
        };
        /// <summary>
        /// 显示内容
        /// </summary>
        public override List<LocalBillContentInfo> DetailContents { get; set; } = new List<LocalBillContentInfo>()
        {
            new LocalBillContentInfo(){ScanFiledName="BatchNo",Title=L.Text["批号"],Col=1},
            new LocalBillContentInfo(){ScanFiledName="WhAreaName",Title=L.Text["库区"],Col=1},
            new LocalBillContentInfo(){ScanFiledName="WhLocName",Title=L.Text["库位"],Col=1},
            new LocalBillContentInfo(){ScanFiledName="Qty",Title=L.Text["通知数量"],Col=2},
            new LocalBillContentInfo(){ScanFiledName="ScanQty",Title=L.Text["收货数量"],Col=2},
            new LocalBillContentInfo(){ScanFiledName="MaterialStackingLayers",Title=L.Text["码垛层数"],Col=2},
        };
        /// <summary>
        /// 打印保存条码映射字段
        /// </summary>
        public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new List<LocalBillLinkBarcodeMapping>()
        {
            new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "Id", SaveBarcodeName = "BarcodeId" },
            new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "MaterialId", SaveBarcodeName = "MaterialId" },
            new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "BatchNo", SaveBarcodeName = "BatchNo" },
            new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "ScanQty", SaveBarcodeName = "Qty" },
        };
        /// <summary>
        /// 提交的单据类型|执行的操作
        /// </summary>
        public override Type SubmitBillType { get; set; } = typeof(StkReceiveService);
        /// <summary>
        /// 提交单据参数配置
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>
        {
             new LocalBillLinkMapping(){ LocalBillFiledName = "Date" , ScanFiledName = "Date",ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){ LocalBillFiledName = "SupplierId" , ScanFiledName = "SupplierId" ,ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){ LocalBillFiledName = "BillType" , ScanFiledName = "DestBillType" ,ScanType=LocalBillLinkMappingScanType.Head},
            new LocalBillLinkMapping(){ LocalBillFiledName = "WarehouseId" , ScanFiledName = "WareHouseId",ScanType=LocalBillLinkMappingScanType.Head },

            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.MaterialId" , ScanFiledName = "MaterialId" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.WhAreaId" , ScanFiledName = "WhAreaId" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.WhLocId" , ScanFiledName = "WhLocId", ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.BatchNo" , ScanFiledName = "BatchNo", ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.ProduceDate" , ScanFiledName = "ProduceDate" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.ExpiryDate" , ScanFiledName = "ExpiryDate" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.Qty" , ScanFiledName = "ScanQty" ,ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.UnitId" , ScanFiledName = "UnitId" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.SrcBillKey" , ScanFiledName = "" , ScanType=LocalBillLinkMappingScanType.Detail,DefaultValue="StkInNotice"},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.SrcBillNo" , ScanFiledName = "SrcBillNo" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.SrcBillEntrySeq" , ScanFiledName = "SrcBillEntrySeq" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.SrcBillId" , ScanFiledName = "SrcBillId" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.SrcBillEntryId" , ScanFiledName = "SrcBillEntryId" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.OwnerId" , ScanFiledName = "OwnerId" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.NoticeBillNo" , ScanFiledName = "NoticeBillNo" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.NoticeEsBillNo" , ScanFiledName = "NoticeEsBillNo" , ScanType=LocalBillLinkMappingScanType.Detail},
            new LocalBillLinkMapping(){ LocalBillFiledName = "Entries.AuxPropValueId" , ScanFiledName = "AuxPropValueId" , ScanType=LocalBillLinkMappingScanType.Detail},
        };
        /// <summary>
        /// 源单据的分录名
        /// </summary>
        public override string SourceEntryName { get; set; } = "Entries";
        /// <summary>
        /// 目标单据的分录名
        /// </summary>
        public override string TargetEntryName { get; set; } = "Entries";
        /// <summary>
        /// 打印条码的分录名
        /// </summary>
        public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
    }
}
