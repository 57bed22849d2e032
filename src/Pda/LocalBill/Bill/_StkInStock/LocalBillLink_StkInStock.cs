/*
 * Sets the property defaults that link the local bill keyed "_StkInStock" to PDA scan data. These
 * cover which local bill paths feed scan head and detail fields, how scanned Qty is derived from
 * entry quantities, and which scanned fields are shown for linked rows. They also set how barcode
 * fields are saved, and which service type and field mappings are used on submit. The class only
 * holds initial values, and its public setters let callers replace any list. SourceBillTypes
 * starts empty. Source and target detail collections are both named "Entries", barcodes go to
 * "BarcodeEntries", and the Key matches that of PdaLocalBill_StkInStockModel.
 */
using System;
using System.Collections.Generic;
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkInStock;

/// <summary>
/// 入库标签通用单据关联主体
/// </summary>
public class LocalBillLink_StkInStock : LocalBillLinkParamBase
{
    /// <summary>
    /// 本地单据关键字
    /// </summary>
    public override string Key { get; set; } = "_StkInStock";

    /// <summary>
    /// 源单据类型字典
    /// <para>原单据类型清单</para>
    /// </summary>
    public override List<string> SourceBillTypes { get; set; } = [];

    /// <summary>
    /// 本地单据与PDA条码数据字段对应关系
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
    {
        new()
        {
            // Each entry pairs a dotted path into the local bill (LocalBillFiledName, with
            // "Entries." marking a detail-row field) with a scan field name, and ScanType says
            // whether the value belongs to the scan head or a scan detail row. Entries are kept in
            // the order written, repeats included. BillNo and Id appear once as Head and again as
            // Detail. Each supplier head field is listed twice, once from StkReceive.Supplier.*
            // and once from the top-level SupplierId and Supplier.*. BillType, NoticeBillNo and
            // NoticeEsBillNo carry no "Entries." prefix yet are tagged Detail.
            LocalBillFiledName = "BillNo",
            ScanFiledName = "SrcBillNo",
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
            LocalBillFiledName = "StkReceive.Supplier.Id",
            ScanFiledName = "SupplierId",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "StkReceive.Supplier.Number",
            ScanFiledName = "SupplierNumber",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "StkReceive.Supplier.Name",
            ScanFiledName = "SupplierName",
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
            LocalBillFiledName = "Entries.WhArea.Id",
            ScanFiledName = "SrcWhAreaId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.WhArea.Number",
            ScanFiledName = "SrcWhAreaNumber",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.WhArea.Name",
            ScanFiledName = "SrcWhAreaName",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.WhLoc.Id",
            ScanFiledName = "SrcWhLocId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.WhLoc.Number",
            ScanFiledName = "SrcWhLocNumber",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.WhLoc.Name",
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
            LocalBillFiledName = "BillType",
            ScanFiledName = "SrcBillKey",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "BillNo",
            ScanFiledName = "SrcBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.Seq",
            ScanFiledName = "SrcBillEntrySeq",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Id",
            ScanFiledName = "SrcBillId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.EntryId",
            ScanFiledName = "SrcBillEntryId",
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
            LocalBillFiledName = "SupplierId",
            ScanFiledName = "SupplierId",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "Supplier.Number",
            ScanFiledName = "SupplierNumber",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "Supplier.Name",
            ScanFiledName = "SupplierName",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "NoticeEsBillNo",
            ScanFiledName = "NoticeEsBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "NoticeBillNo",
            ScanFiledName = "NoticeBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        }
    };

    /// <summary>
    /// 本地单据以及PDA扫描条码计算字段关系
    /// </summary>
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } =
    [
        new()
        {
            // Scanned Qty on a detail row is not copied from a single field. It is derived from
            // the local entry fields listed in CalcFieldNames, each applied according to its
            // CalcType.
            ScanFiledName = "Qty",
            ScanType = LocalBillLinkMappingScanType.Detail,
            CalcFieldNames =
            [
                new()
                {
                    // Entries.Qty and Entries.InQty both carry CalcType Sub. The arithmetic for
                    // Sub belongs to whatever reads LocalBillQtyCalcMapping, so changing either
                    // type, or adding or removing a field here, changes the derived Qty on every
                    // detail row.
                    LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub
                },
                new()
                {
                    LocalBillFiledName = "Entries.InQty", CalcType = LocalBillCalcType.Sub
                }
            ]
        }
    ];

    /// <summary>
    /// 已关联条码名称
    /// </summary>
    public override List<LocalBillContentInfo> DetailContents { get; set; } =
    [
        new()
        {
            // These are the fields shown for each already-linked row. Title passes a Chinese text
            // key through L.Text so the caption is localized. Col places batch, area and location
            // in column 1 and the two quantities in column 2. Qty here is the value derived by
            // CalcMappings, while ScanQty is the quantity that BarcodeMappings saves into the
            // barcode record's Qty and that the model's barcode grid leaves editable.
            ScanFiledName = "BatchNo",
            Title = L.Text["批号"],
            Col = 1
        },
        new()
        {
            ScanFiledName = "WhAreaName",
            Title = L.Text["库区"],
            Col = 1
        },
        new()
        {
            ScanFiledName = "WhLocName",
            Title = L.Text["库位"],
            Col = 1
        },
        new()
        {
            ScanFiledName = "Qty",
            Title = L.Text["收货数量"],
            Col = 2
        },
        new()
        {
            ScanFiledName = "ScanQty",
            Title = L.Text["上架数量"],
            Col = 2
        }
    ];

    /// <summary>
    /// 条码实体条码映射
    /// </summary>
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } =
    [
        new() { ScanBarcodeName = "Id", SaveBarcodeName = "BarcodeId" },
        new() { ScanBarcodeName = "MaterialId", SaveBarcodeName = "MaterialId" },
        new() { ScanBarcodeName = "BatchNo", SaveBarcodeName = "BatchNo" },
        new() { ScanBarcodeName = "ScanQty", SaveBarcodeName = "Qty" }
    ];

    /// <summary>
    /// 提交用于保存单据服务类型
    /// </summary>
    public override Type SubmitBillType { set; get; } = typeof(StkInStockService);

    /// <summary>
    /// 提交数据时，对应本地单据数据中的映射关系
    /// </summary>
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } =
    [
        new()
        {
            // These mappings are used on submit to the service named by SubmitBillType.
            // LocalBillFiledName is the path on the submitted bill and ScanFiledName is the scan
            // source. Scanned WhAreaId and WhLocId go to Entries.DestWhAreaId and DestWhLocId,
            // while the Src-prefixed ids keep the origin location. Entries.Qty takes ScanQty, not
            // the derived Qty. Entries.SrcBillKey has an empty ScanFiledName and takes its value
            // from DefaultValue "StkReceive". Head WarehouseId reads the scan field spelled
            // WareHouseId.
            LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head
        },
        new()
        {
            LocalBillFiledName = "SupplierId", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head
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
            ScanFiledName = "WhAreaId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.DestWhLocId",
            ScanFiledName = "WhLocId",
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
            ScanFiledName = "",
            ScanType = LocalBillLinkMappingScanType.Detail,
            DefaultValue = "StkReceive"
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
            LocalBillFiledName = "Entries.OwnerId",
            ScanFiledName = "OwnerId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.NoticeBillNo",
            ScanFiledName = "NoticeBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.NoticeEsBillNo",
            ScanFiledName = "NoticeEsBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new()
        {
            LocalBillFiledName = "Entries.AuxPropValueId",
            ScanFiledName = "AuxPropValueId",
            ScanType = LocalBillLinkMappingScanType.Detail
        }
    ];

    /// <summary>
    /// 单据本地单据源单身字段名称
    /// <para>引入源单单据体数据类名称</para>
    /// </summary>
    public override string SourceEntryName { set; get; } = "Entries";

    /// <summary>
    /// 单据本地单据单身字段名称
    /// <para>单据体数据类名称</para>
    /// </summary>
    public override string TargetEntryName { get; set; } = "Entries";

    /// <summary>
    /// 单据本地条码表身静态表字段名称
    /// <para>单据体数据类名称</para>
    /// </summary>
    public override string BarcodeEntryName { set; get; } = "BarcodeEntries";
}
