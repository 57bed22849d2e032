using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 销售退货通知单
/// </summary>
public class K3CloudSalReturnNoticeInput : ErpPageInput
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
    /// 退货客户编码
    /// </summary>
    public string RetcustIdNumber { get; set; }

    /// <summary>
    /// 退货客户名称
    /// </summary>
    public string RetcustIdName { get; set; }

    /// <summary>
    /// 退货组织编码
    /// </summary>
    public string RetorgIdNumber { get; set; }

    /// <summary>
    /// 退货组织名称
    /// </summary>
    public string RetorgIdName { get; set; }
}
