using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 生产领料退料单
/// </summary>
public class K3CloudPrdReturnMtrlInput : ErpPageInput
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
    /// 库存组织编码
    /// </summary>
    public string StockOrgIdNumber { get; set; }

    /// <summary>
    /// 库存组织名称
    /// </summary>
    public string StockOrgIdName { get; set; }
}
