namespace Lanvirex.Application;

/// <summary>
/// 条码表输入参数
/// </summary>
public class BarBarcodeInput: BasePageInput
{
    /// <summary>
    /// 条码
    /// </summary>
    public string PackageBarcode { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 功能标识
    /// </summary>
    public string FuncKey { get; set; }

    /// <summary>
    /// 物料内码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生成单号
    /// </summary>
    public long? BuildTranId { get; set; }

    /// <summary>
    /// 源单编号
    /// </summary>
    public string SourceBillNo { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// 生产车间编码
    /// </summary>
    public string WorkShopNumber { get; set; }

    /// <summary>
    /// 生产车间名称
    /// </summary>
    public string WorkShopName { get; set; }

    /// <summary>
    /// 客户编码
    /// </summary>
    public string CustomerNumber { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 当前仓库编码
    /// </summary>
    public string StockNumber { get; set; }

    /// <summary>
    /// 当前仓库名称
    /// </summary>
    public string StockName { get; set; }

    /// <summary>
    /// 当前仓位编码
    /// </summary>
    public string StockLocNumber { get; set; }

    /// <summary>
    /// 当前仓位名称
    /// </summary>
    public string StockLocName { get; set; }

    /// <summary>
    /// 创建日期从
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 创建日期至
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public string CreateUserName { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public BarcodeStatus? Status { get; set; }
}
