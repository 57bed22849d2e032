namespace Lanvirex.Application;

/// <summary>
/// 包装记录输出参数
/// </summary>
public class BarPackageLogOutput
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 操作交易号
    /// </summary>
    public long OpTranId { get; set; }

    /// <summary>
    /// 条码表
    /// </summary>
    public long BarcodeId { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 大包装条码表
    /// </summary>
    public long PackageId { get; set; }

    /// <summary>
    /// 包装条码
    /// </summary>
    public string PackageBarcode { get; set; }

    /// <summary>
    /// 包装记录类型
    /// </summary>
    public PackageLogType LogType { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime? CreateTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public string CreateUserName { get; set; }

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
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    /// 单位编码
    /// </summary>
    public string UnitNumber { get; set; }

    /// <summary>
    /// 单位名称
    /// </summary>
    public string UnitName { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string StockNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string StockName { get; set; }

    /// <summary>
    /// 仓位编码
    /// </summary>
    public string StockLocNumber { get; set; }

    /// <summary>
    /// 仓位名称
    /// </summary>
    public string StockLocName { get; set; }
}
