using Lanvirex.Application.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 能提交单据的 Pda 模型
/// </summary>
public interface IPdaModelBill : IPdaModel
{
}
