namespace Lanvirex.Application;

/// <summary>
/// 新建条码输入：来源单据行；PerQty 大于 0 时按每个条码的数量拆分，TotalQty 大于 0 时限制总数量
/// </summary>
public class NewBarcodeInput
{
    public List<ComboId> ComboIds { get; set; } = new List<ComboId>();
    public decimal PerQty { get; set; }
    public decimal TotalQty { get; set; }
}
