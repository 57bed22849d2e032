using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 生产BOM核对接口入参类
/// </summary>
public class PrdBOMVerificationInput : BasePageInput
{
    /// <summary>
    /// 生产单号
    /// </summary>
    public string PrdBillNo { get; set; }

    /// <summary>
    /// 销售订单号
    /// </summary>
    public string OrderBillNo { get; set; }

    /// <summary>
    /// 核对状态
    /// </summary>
    public BOMVerificationStatus? Status { get; set; }

    /// <summary>
    /// 是否已核对
    /// </summary>
    public bool? IsVerified { get; set; }

    /// <summary>
    /// 材料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 材料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品编码
    /// </summary>
    public string ProductNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 规格型号
    /// </summary>
    public string ProductSpecification { get; set; }
}

/// <summary>
/// 按条码核对BOM材料入参类
/// </summary>
public class PrdBOMVerificationBarcodeInput : PrdBOMVerificationInput
{
    /// <summary>
    /// 条码号
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 供应商送货单号
    /// </summary>
    public string SupplierNumber { get; set; }

    /// <summary>
    /// ES单号 外部供应商送货单号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 工单单号
    /// </summary>
    public string PPBomBillNo { get; set; }
}
