namespace Lanvirex.Application.Pda.Base;

/// <summary>
/// Pda 模型的单据数据(按事务 TranId 保存)
/// </summary>
public interface IPdaData
{
    long TranId { get; set; }
    string ModelKey { get; set; }
    long UserId { get; set; }

    /// <summary>显示数据</summary>
    PdaShow DataShow { get; set; }

    /// <summary>是否没有可继续的数据</summary>
    bool IsEmptyData();
}
