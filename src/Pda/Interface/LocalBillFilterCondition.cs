namespace Lanvirex.Application.Pda.Interface;

/// <summary>
/// 源单明细筛选条件
/// </summary>
public enum LocalBillFilterCondition
{
    Equals,
    NotEquals
}
