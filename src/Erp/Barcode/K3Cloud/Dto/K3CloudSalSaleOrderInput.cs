using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 销售订单查询所需的条件、搜索等Dto
/// </summary>
public class K3CloudSalSaleOrderInput : ErpPageInput
{
    /// <summary>
    /// 编号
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
    /// 日期:开始日期
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 日期:结束日期
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 客户编码
    /// </summary>
    public string CustIdNumber { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustIdName { get; set; }

    /// <summary>
    /// 销售组织编码
    /// </summary>
    public string StockOrgIdNumber { get; set; }

    /// <summary>
    /// 销售组织名称
    /// </summary>
    public string StockOrgIdName { get; set; }
}
