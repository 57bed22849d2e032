using Magicodes.ExporterAndImporter.Core;
using System;

namespace Lanvirex.Application;

/// <summary>
/// 盘点单条码记录输出参数
/// </summary>
public class StkStockCountBarcodeEntryExportDto
{
    /// <summary>
    /// 条码
    /// </summary>
    [ExporterHeader(DisplayName = "条码")]
    public string Barcode { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// 库区编码
    /// </summary>
    [ExporterHeader(DisplayName = "库区编码")]
    public string WhAreaNumber { get; set; }


    /// <summary>
    /// Holds the area name that goes with WhAreaNumber in the export.
    /// </summary>
    [ExporterHeader(DisplayName = "库区名称")]
    public string WhAreaName { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    [ExporterHeader(DisplayName = "库位编码")]
    public string WhLocNumber { get; set; }

    /// <summary>
    /// Holds the location name that goes with WhLocNumber in the export.
    /// </summary>
    [ExporterHeader(DisplayName = "库位名称")]
    public string WhLocName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    [ExporterHeader(DisplayName = "批号")]
    public string BatchNo { get; set; }

    /// <summary>
    /// 条码盘点数量
    /// </summary>
    [ExporterHeader(DisplayName = "条码盘点数量")]
    public decimal Qty { get; set; }

    /// <summary>
    /// 班组
    /// </summary>
    [ExporterHeader(DisplayName = "班组")]
    public string WorkGroup { get; set; }

    /// <summary>
    /// 盘点姓名
    /// </summary>
    [ExporterHeader(DisplayName = "盘点人姓名")]
    public string CountUserName { get; set; }

    /// <summary>
    /// 盘点日期
    /// </summary>
    [ExporterHeader(DisplayName = "盘点日期", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime? CountTime { get; set; }

    /// <summary>
    /// 盘点姓名
    /// </summary>
    [ExporterHeader(DisplayName = "盘点人姓名仓库用")]
    public string CreateUserName { get; set; }

    /// <summary>
    /// 盘点日期
    /// </summary>
    [ExporterHeader(DisplayName = "盘点日期仓库用", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime? CreateTime { get; set; }
}
