namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 根据选择数据更新BillData数据
/// </summary>
public class PdaLocalBillSelectDataInput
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
    /// 配置字段Key
    /// </summary>
    public string FieldKey { get; set; }

    /// <summary>
    /// 配置值
    /// </summary>
    public string FieldValue { get; set; }

    /// <summary>
    /// 明细索引
    /// </summary>
    public int? DetailIndex { get; set; }
}
