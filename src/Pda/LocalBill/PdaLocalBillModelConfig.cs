namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// PDA本地开单单据模型配置类
/// </summary>
public class PdaLocalBillModelConfig
{
    /// <summary>
    /// 配置参数
    /// </summary>
    public PdaLocalBillModelParams BillParams { get; set; }

    /// <summary>
    /// 本地开单PDA单据结构
    /// </summary>
    public IPdaLocalBillSchema BillSchema { get; set; }
}
