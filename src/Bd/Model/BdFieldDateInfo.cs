namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 日期查询字段是区间的开始还是结束
/// </summary>
public enum BdFieldDateInfo
{
    none,
    begin,
    end,
}
