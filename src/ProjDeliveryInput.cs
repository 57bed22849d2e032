using Admin.NET.Core;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 交货单输入参数
/// </summary>
public class ProjDeliveryInput : BasePageInput
{
    /// <summary>
    /// 子发货单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 来源单号
    /// </summary>
    public string? SourceBillNo { get; set; }


    /// <summary>
    /// 条码状态
    /// </summary>
    public Core.Enum.BarcodeStatus? BarcodeStatus { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 规格型号
    /// </summary>
    public string? MaterialSpec { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string? BatchNo { get; set; }

    /// <summary>
    /// 供应商代码
    /// </summary>
    public string SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// 送货方式  (自提  or  配送)
    /// </summary>
    public string? DeliveryType { get; set; }

    /// <summary>
    /// 到货日期
    /// </summary>
    public DateTime? ArriveDateBegin { get; set; }
    /// <summary>
    /// 到货日期
    /// </summary>
    public DateTime? ArriveDateEnd { get; set; }
    /// <summary>
    /// 单据日期  
    /// </summary>
    public DateTime CreateDateBegin { get; set; }
    /// <summary>
    /// 单据日期  
    /// </summary>
    public DateTime? CreateDateEnd { get; set; }

    /// <summary>
    /// 收货地址
    /// </summary>
    public Core.Enum.ProjDeliveryaddress? ReceivingAddress { get; set; }
}
