using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 生产任务反馈单
/// </summary>
public class K3CloudPrdMoRptInput : ErpPageInput
{
    /// <summary>
    /// 单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialIdNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialIdName { get; set; }

    /// <summary>
    /// 单据日期:开始日期
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 单据日期:结束日期
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 车间编码
    /// </summary>
    public string WorkShopIdNumber { get; set; }

    /// <summary>
    /// 车间名称
    /// </summary>
    public string WorkShopIdName { get; set; }

    /// <summary>
    /// 生产组织编码
    /// </summary>
    public string StockInOrgIdNumber { get; set; }

    /// <summary>
    /// 生产组织名称
    /// </summary>
    public string StockInOrgIdName { get; set; }
}
