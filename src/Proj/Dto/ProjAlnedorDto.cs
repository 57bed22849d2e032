namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// Pull of shipment notices, by one number or by a date range.
/// </summary>
public class ProjBarPackageSyncAlnedorAsnInput
{
    /// <summary>
    /// Asn单
    /// </summary>
    public string ShipmentNum { get; set; } // 发货单号

    /// <summary>
    /// 起始日期
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 结束日期
    /// </summary>
    public DateTime? DateEnd { get; set; }
}

/// <summary>
/// Empty placeholder type with no members.
/// </summary>
public class ProjAlnedorDto
{
}
