namespace Lanvirex.Application;

/// <summary>
/// 循环盘点基础输入参数 💌
/// </summary>
public class ProjStockCycleInput : BasePageInput
{
    /// <summary>
    /// 盘点单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 单据状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// 盘点状态
    /// </summary>
    public ProjStockCycleStatus? Status { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 库存批次
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 仓区编码
    /// </summary>
    public string WhAreaNumber { get; set; }

    /// <summary>
    /// 仓区名称
    /// </summary>
    public string WhAreaName { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 库位名称
    /// </summary>
    public string WhLocName { get; set; }

    /// <summary>
    /// 货主编码
    /// </summary>
    public string OwnerNumber { get; set; }

    /// <summary>
    /// 货主名称
    /// </summary>
    public string OwnerName { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 截至时间
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }
    
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime? CancelTimeBegin { get; set; }

    /// <summary>
    /// 截至时间
    /// </summary>
    public DateTime? CancelTimeEnd { get; set; }

    /// <summary>
    /// Optional cancellation filter. Null means the filter is not applied. Cancelled and
    /// uncancelled sheets are then both returned.
    /// </summary>
    public bool? IsCancel { get; set; }
}



/// <summary>
/// One counted line submitted from a cycle count. The material, location, unit and owner are
/// required IDs. Container, batch and dates may be empty. AcctQty is the booked quantity and
/// CountQty is the physically counted one. For example, AcctQty 10 with CountQty 8 records a
/// shortfall of 2 at that location.
/// </summary>
public class ProjStockCycleSubmitInput
{
    /// <summary>
    /// 盘点物料ID
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 库存批次
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// 失效日期
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// 盘点库位
    /// </summary>
    public long WhLocId { get; set; }

    /// <summary>
    /// 盘点容器
    /// </summary>
    public long? ContainerId { get; set; }

    /// <summary>
    /// 帐面数量
    /// </summary>
    public decimal AcctQty { get; set; }

    /// <summary>
    /// 实盘数量
    /// </summary>
    public decimal CountQty { get; set; }

    /// <summary>
    /// 盘点计量单位
    /// </summary>
    public long UnitId { get; set; }

    /// <summary>
    /// 盘点货主
    /// </summary>
    public long OwnerId { get; set; }

    /// <summary>
    /// 盘点条码
    /// </summary>
    public List<ProjStockCycleSubmitBarcodeInput> Barcodes { get; set; }
}

/// <summary>
/// 盘点条码
/// </summary>
public class ProjStockCycleSubmitBarcodeInput
{
    /// <summary>
    /// 盘点条码ID
    /// </summary>
    public long BarcodeId { get; set; }

    /// <summary>
    /// 盘点数量
    /// </summary>
    public decimal Qty { get; set; }
}
