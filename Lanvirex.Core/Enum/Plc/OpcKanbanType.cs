namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 酒罐所在的看板（BdTank.KanbanType），对应 Service/GoView 下的看板
/// </summary>
public enum OpcKanbanType
{
    高位罐区 = 0,
    智慧园区 = 1,
    超滤 = 2,
}
