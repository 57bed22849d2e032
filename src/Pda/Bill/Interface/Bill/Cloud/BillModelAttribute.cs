/*
 * Class-level ordering value for bill models; Order defaults to 0.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 单据模型的显示顺序
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class BillModelAttribute(int Order = 0) : Attribute
{
    public int Order { get; } = Order;
}
