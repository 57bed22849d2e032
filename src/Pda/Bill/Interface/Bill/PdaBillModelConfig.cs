/*
 * Pairs a bill model's schema with its business parameters.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

/// <summary>
/// 单据模型配置
/// </summary>
public class PdaBillModelConfig
{
    public IPdaBillSchema BillSchema { get; set; }
    public PdaBillModelParams BillParams { get; set; }
}
