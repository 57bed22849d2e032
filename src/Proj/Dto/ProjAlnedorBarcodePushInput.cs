namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// Barcode push for one shipment: cartons and single units go in separate lists, and a unit points
/// to its carton through CartonNo.
/// </summary>
public class ProjAlnedorBarcodePushInput
{
    /// <summary>
    /// Asn单号
    /// </summary>
    public string ShipmentNum { get; set; }

    /// <summary>
    /// 箱条码列表
    /// </summary>
    public List<ProjAlnedorBarcodePushCartonInput> CartonList { get; set; }

    /// <summary>
    /// 非箱条码列表
    /// </summary>
    public List<ProjAlnedorBarcodePushSnInput> SnList { get; set; }
}

/// <summary>
/// 条码回传 - 箱条码
/// </summary>
public class ProjAlnedorBarcodePushCartonInput
{
    /// <summary>
    /// 箱号
    /// </summary>
    public string CartonNo { get; set; } // HQuid，箱条码
    
    /// <summary>
    /// 数量
    /// </summary>
    public int Qty { get; set; } // 箱内数量

    /// <summary>
    /// 料号
    /// </summary>
    public string ItemNumber { get; set; } // 物料编码

    /// <summary>
    /// 规格型号
    /// </summary>
    public string Spec { get; set; } // 物料规格型号

    /// <summary>
    /// 生产批次
    /// </summary>
    public DateTime DateCode { get; set; } // 生产批次
}

/// <summary>
/// 条码回传 - 非箱条码
/// </summary>
public class ProjAlnedorBarcodePushSnInput
{
    /// <summary>
    /// 箱号
    /// </summary>
    public string CartonNo { get; set; } // 箱号

    /// <summary>
    /// 条码List
    /// </summary>
    public string SnNo { get; set; }  // HQuid，彩盒条码
    
    /// <summary>
    /// 数量
    /// </summary>
    public int Qty { get; set; } // 箱内数量

    /// <summary>
    /// 料号
    /// </summary>
    public string ItemNumber { get; set; } // 物料编码

    /// <summary>
    /// 规格型号
    /// </summary>
    public string Spec { get; set; } // 物料规格型号

    /// <summary>
    /// 生产批次
    /// </summary>
    public DateTime DateCode { get; set; } // 生产批次
}
