namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// Query for one shipment notice's detail, by number and optional dates.
/// </summary>
public class ProjBridaNoretAsnDetailInput
{
    /// <summary>
    /// 发货单号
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
