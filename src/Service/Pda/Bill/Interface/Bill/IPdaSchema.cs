namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// Pda 模型的结构(各模型自定义其列)
/// </summary>
public interface IPdaSchema
{
}
