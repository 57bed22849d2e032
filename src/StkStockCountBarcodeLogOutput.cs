using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 盘点条码记录输出参数
/// </summary>
public class StkStockCountBarcodeLogOutput
{
    /// <summary>
    /// 盘点序列
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 库区
    /// </summary>
    public BdWhArea WhArea { get; set; }

    /// <summary>
    /// 库位
    /// </summary>
    public BdWhLoc WhLoc { get; set; }

    /// <summary>
    /// 盘点单
    /// </summary>
    public long StockCountId { get; set; }

    /// <summary>
    /// 盘点单行
    /// </summary>
    public long StockCountEntryId { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public long MaterialId { get; set; }
    /// <summary>
    /// Number and name of MaterialId, filled in for display.
    /// </summary>
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 条码盘点数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    /// 班组
    /// </summary>
    public string WorkGroup { get; set; }

    /// <summary>
    /// 盘点姓名
    /// </summary>
    public string CountUserName { get; set; }

    /// <summary>
    /// 盘点日期
    /// </summary>
    public DateTime? CountTime { get; set; }
}

/// <summary>
/// 盘点条码记录输出参数Entry
/// </summary>
public class StkStockCountBarcodeLogEntry
{
    /// <summary>
    /// 盘点单
    /// </summary>
    public long StockCountId { get; set; }

    /// <summary>
    /// 盘点单行
    /// </summary>
    public long StockCountEntryId { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public long MaterialId { get; set; }
    /// <summary>
    /// Number and name of MaterialId, filled in for display.
    /// </summary>
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 条码盘点数量
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 盘点姓名
    /// </summary>
    public string CountUserName { get; set; }

    /// <summary>
    /// 盘点日期
    /// </summary>
    public DateTime? CountTime { get; set; }
}
