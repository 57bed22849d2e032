using Lanvirex.Application.Erp.Barcode.Dto;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 销售出库通知单
/// </summary>
public class K3CloudSalDeliveryNoticeInput : ErpPageInput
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
    /// 发货组织编码
    /// </summary>
    public string DeliveryOrgIdNumber { get; set; }

    /// <summary>
    /// 发货组织名称
    /// </summary>
    public string DeliveryOrgIdName { get; set; }

    /// <summary>
    /// 客户物料编码
    /// </summary>
    public string FMapNumber { get; set; }

    /// <summary>
    /// 客户单号
    /// </summary>
    public string CustomerBillNo { get; set; }

    /// <summary>
    /// 单据内码
    /// </summary>
    public string FInterID { get; set; }

    /// <summary>
    /// 客户简称
    /// </summary>
    public string CustShortName { get; set; }

    /// <summary>
    /// 物料编码(其中之一)
    /// </summary>
    public List<string> InMaterialNumbers { get; set; }
}
