namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 列表删除数据输入
/// </summary>
public class PdaLocalBillListDeleteInput
{
    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 列表配置Key
    /// </summary>
    public string ListKey { get; set; }

    /// <summary>
    /// 注入参数
    /// </summary>
    public string CustomKey { get; set; }

    /// <summary>
    /// 明细索引
    /// </summary>
    public int? DetailIndex { get; set; }
}
