namespace Lanvirex.Application.Erp.Barcode.Dto;

/// <summary>
/// 组合ID
/// </summary>
public class ErpComboId
{
    /// <summary>
    /// 单据内码
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// 分录内码
    /// </summary>
    public string EntryId { get; set; }
}
