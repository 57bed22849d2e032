/*
 * Configures the handheld flow that turns a delivery notice into a sales stock-out, and does so
 * purely through data: no logic runs here. Mappings copies fields from the notice, written as
 * dotted paths such as "StkOutNotice.Customer.Id", into the scan head or detail. CalcMappings ties
 * the scan quantity to the notice's entry quantities, DetailContents picks the fields shown on
 * each detail row, and BarcodeMappings renames barcode fields when they are stored. SubmitMappings
 * maps the scan data onto the StkOutStockService submission. Key must equal the Key of
 * PdaLocalBillStkOutNotice_StkOutStockModel, so both classes describe the same flow.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock;

/// <summary>
/// 挂单生成模板-发货通知单生成销售出库单
/// </summary>
public class LocalBillLinkStkOutNotice_StkOutStock : LocalBillLinkParamBase
{
    /// <inheritdoc />
    public override string Key { get; set; } = "StkOutNotice_StkOutStock";

    /// <inheritdoc />
    public override List<string> SourceBillTypes { get; set; } = new() { };


    /// <summary>
    /// 映射{本地单据.字段}=>{扫描单据.字段}
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
    {
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "EsBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping { LocalBillFiledName = "StkOutNotice.Customer.Id", ScanFiledName = "CustomerId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "StkOutNotice.Customer.Number", ScanFiledName = "CustomerNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "StkOutNotice.Customer.Name", ScanFiledName = "CustomerName", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping { LocalBillFiledName = "Department.Id", ScanFiledName = "DepartmentId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Department.Number", ScanFiledName = "DepartmentNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Department.Name", ScanFiledName = "DepartmentName", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },


        new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },


        new LocalBillLinkMapping { LocalBillFiledName = "BillType", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Seq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "CustomerId", ScanFiledName = "CustomerId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Customer.Number", ScanFiledName = "CustomerNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Customer.Name", ScanFiledName = "CustomerName", ScanType = LocalBillLinkMappingScanType.Head },

    };

    /// <inheritdoc />
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new()
    {
        new LocalBillQtyCalcMapping
        {
            // The scan detail Qty is linked to two notice entry fields, Entries.Qty and
            // Entries.ReceiveQty, each tagged with LocalBillCalcType.Sub. Qty is shown in
            // DetailContents under the notice-quantity title, beside ScanQty, the outbound
            // quantity. SubmitMappings sends ScanQty, not Qty, as the submitted Entries.Qty. So
            // Qty serves as the reference figure on the device, while ScanQty is the amount
            // actually posted. BarcodeMappings likewise saves ScanQty under the name Qty.
            ScanFiledName = "Qty", ScanType = LocalBillLinkMappingScanType.Detail,
            CalcFieldNames = new() { new LocalBillCalcFieldMapping { LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub }, new LocalBillCalcFieldMapping { LocalBillFiledName = "Entries.ReceiveQty", CalcType = LocalBillCalcType.Sub } },
        }
    };

    /// <inheritdoc />
    public override List<LocalBillContentInfo> DetailContents { get; set; } = new()
    {
        new LocalBillContentInfo { ScanFiledName = "BatchNo", Title = L.Text["批号"], Col = 1 },
        new LocalBillContentInfo { ScanFiledName = "WhAreaName", Title = L.Text["库区"], Col = 1 },
        new LocalBillContentInfo { ScanFiledName = "WhLocName", Title = L.Text["库位"], Col = 1 },
        new LocalBillContentInfo { ScanFiledName = "Qty", Title = L.Text["通知数量"], Col = 2 },
        new LocalBillContentInfo { ScanFiledName = "ScanQty", Title = L.Text["出库数量"], Col = 2 },
    };

    /// <inheritdoc />
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new()
    {
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "Id", SaveBarcodeName = "BarcodeId" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "MaterialId", SaveBarcodeName = "MaterialId" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "BatchNo", SaveBarcodeName = "BatchNo" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "ScanQty", SaveBarcodeName = "Qty" }
    };

    #region 提交

    /// <inheritdoc />
    public override Type SubmitBillType { get; set; } = typeof(StkOutStockService);

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
    {
        new LocalBillLinkMapping { LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "CustomerId", ScanFiledName = "CustomerId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "DepartmentId", ScanFiledName = "DepartmentId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "", ScanType = LocalBillLinkMappingScanType.Detail, DefaultValue = "StkOutNotice" },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.AuxPropValueId", ScanFiledName = "AuxPropValueId", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    #endregion

    #region 分录名称映射

    /// <inheritdoc />
    public override string SourceEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string TargetEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";

    #endregion
}
