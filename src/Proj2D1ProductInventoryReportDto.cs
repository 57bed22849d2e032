using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using SqlSugar;
using Lanvirex.Core.Entity;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;

namespace Lanvirex.Application;
#region Input、Output

/// <summary>
/// 2D1成品物料库存表 输入参数
/// </summary>
public class Proj2D1ProductInventoryReportInput : BasePageInput
{
    /// <summary>
    /// 条码号
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 工单号
    /// </summary>
    public string WorkBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// Warehouse code to filter by. It corresponds to WarehouseNumber on the output row.
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 库区编码
    /// </summary>
    public string WhAreaNumber { get; set; }
}

/// <summary>
/// 2D1成品物料库存表 输出参数
/// </summary>
public class Proj2D1ProductInventoryReportOutput
{
    /// <summary>
    /// 工单号
    /// </summary>
    [ExporterHeader(DisplayName = "工单号")]
    public string WorkBillNo { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    [ExporterHeader(DisplayName = "批号")]
    public string BatchNo { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }

    /// <summary>
    /// 仓库Id
    /// </summary>
    [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
    public long WarehouseId { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    [ExporterHeader(DisplayName = "仓库编码")]
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    [ExporterHeader(DisplayName = "仓库名称", IsIgnore = true)]
    public string WarehouseName { get; set; }

    /// <summary>
    /// 库区Id
    /// </summary>
    [ExporterHeader(DisplayName = "库区Id", IsIgnore = true)]
    public long? WhAreaId { get; set; }

    /// <summary>
    /// 库区编码
    /// </summary>
    [ExporterHeader(DisplayName = "库区编码")]
    public string WhAreaNumber { get; set; }

    /// <summary>
    /// 库区名称
    /// </summary>
    [ExporterHeader(DisplayName = "库区名称", IsIgnore = true)]
    public string WhAreaName { get; set; }

    /// <summary>
    /// 库位Id
    /// </summary>
    [ExporterHeader(DisplayName = "库位Id", IsIgnore = true)]
    public long? WhLocId { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    [ExporterHeader(DisplayName = "库位编码")]
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 库位名称
    /// </summary>
    [ExporterHeader(DisplayName = "库位名称", IsIgnore = true)]
    public string WhLocName { get; set; }
}
#endregion
