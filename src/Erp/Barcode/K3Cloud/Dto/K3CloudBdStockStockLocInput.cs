using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 库存以及库存地点查询所需的条件、搜索等Dto
/// </summary>
public class K3CloudBdStockStockLocInput : ErpPageInput
{
    /// <summary>
    /// 仓库编码
    /// </summary>
    public string StockIdNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string StockIdName { get; set; }

    /// <summary>
    /// 货位编码
    /// </summary>
    public string StockLocIdNumber { get; set; }

    /// <summary>
    /// 货位名称
    /// </summary>
    public string StockLocIdName { get; set; }

    /// <summary>
    /// 使用组织编码
    /// </summary>
    public string UseOrgIdNumber { get; set; }

    /// <summary>
    /// 使用组织名称
    /// </summary>
    public string UseOrgIdName { get; set; }
}
