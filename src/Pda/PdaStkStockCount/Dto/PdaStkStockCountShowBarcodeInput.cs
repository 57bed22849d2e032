namespace Lanvirex.Application.Pda.PdaStkStockCount.Dto;

/// <summary>
/// 盘点单条码显示输入
/// </summary>
public class PdaStkStockCountShowBarcodeInput
{
    /// <summary>
    /// 单据体ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 查询
    /// </summary>
    public string SearchValue { get; set; }
}
