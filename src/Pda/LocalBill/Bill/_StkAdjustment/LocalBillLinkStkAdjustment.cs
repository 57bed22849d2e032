namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment;

/// <summary>
/// 库存调整单搜索条码链接参数
/// </summary>
public class LocalBillLinkStkAdjustment : LocalBillLinkParamBase
{
    /// <inheritdoc />
    public override string Key { get; set; } = "_StkAdjustment";

    /// <inheritdoc />
    public override List<string> SourceBillTypes { get; set; } = new();

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>
    {
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhLoc.Id", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhLoc.Number", ScanFiledName = "WhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhLoc.Name", ScanFiledName = "WhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.IsAllowBatchNoReplace", ScanFiledName = "IsAllowBatchNoReplace", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    /// <inheritdoc />
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new()
    {
        new LocalBillQtyCalcMapping { ScanFiledName = "Qty", ScanType = LocalBillLinkMappingScanType.Detail, CalcFieldNames = new List<LocalBillCalcFieldMapping>
        {
            new LocalBillCalcFieldMapping{ LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub},
            new LocalBillCalcFieldMapping{ LocalBillFiledName = "Entries.ExecQty", CalcType = LocalBillCalcType.Sub},
        } }
    };

    /// <inheritdoc />
    public override List<LocalBillContentInfo> DetailContents { get; set; } = new List<LocalBillContentInfo>
    {
        new LocalBillContentInfo{ ScanFiledName = "BatchNo", Title = "批号".L(), Col = 1},
        new LocalBillContentInfo{ ScanFiledName = "WhAreaName", Title = "库区".L(), Col = 1},
        new LocalBillContentInfo{ ScanFiledName = "WhLocName", Title = "库位".L(), Col = 1},
        new LocalBillContentInfo{ ScanFiledName = "Qty", Title = "任务数量".L(), Col = 2},
        new LocalBillContentInfo{ ScanFiledName = "ScanQty", Title = "执行数量".L(), Col = 2},
    };

    /// <inheritdoc />
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new()
    {
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "Id", SaveBarcodeName = "BarcodeId" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "MaterialId", SaveBarcodeName = "MaterialId" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "BatchNo", SaveBarcodeName = "BatchNo" },
        new LocalBillLinkBarcodeMapping { ScanBarcodeName = "ScanQty", SaveBarcodeName = "Qty" },
    };

    /// <inheritdoc />
    public override Type SubmitBillType { get; set; } = typeof(StkAdjustmentService);

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
    {
        new LocalBillLinkMapping { LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "CustomerId", ScanFiledName = "CustomerId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "DepartmentId", ScanFiledName = "DepartmentId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.WhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcTaskId", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcTaskEntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.AuxPropValueId", ScanFiledName = "AuxPropValueId", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    /// <inheritdoc />
    public override string SourceEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string TargetEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
}
