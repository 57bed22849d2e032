using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 采购订单
/// </summary>
public class K3CloudPurPurchaseOrderInput : ErpPageInput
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
    /// 申请单号
    /// </summary>
    public string SourceBillNo { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string SupplierIdNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierIdName { get; set; }

    /// <summary>
    /// 收料组织编码
    /// </summary>
    public string ReceiveOrgIdNumber { get; set; }

    /// <summary>
    /// 收料组织名称
    /// </summary>
    public string ReceiveOrgIdName { get; set; }
}
