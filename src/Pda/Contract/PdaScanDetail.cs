namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据当前行扫描数据
/// </summary>
public class PdaScanDetail : PdaDetailBase
{
    /// <summary>
    /// 分录ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// Unset means false, so a line counts as not new unless marked.
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// 扫描数量
    /// </summary>
    public decimal ScanQty { get; set; }
}
