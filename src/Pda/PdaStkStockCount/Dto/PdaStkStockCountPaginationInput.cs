namespace Lanvirex.Application.Pda.PdaStkStockCount.Dto;

/// <summary>
/// 盘点单明细分页输入
/// </summary>
public class PdaStkStockCountPaginationInput
{
    /// <summary>
    /// 页号
    /// </summary>
    public int PageIndex { get; set; }

    /// <summary>
    /// 搜索值
    /// </summary>
    public string SearchValue { get; set; }
}
