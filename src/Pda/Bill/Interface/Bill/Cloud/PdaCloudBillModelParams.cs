/*
 * Cloud bill parameters: ErpKey is preset to K3Cloud, and RuleId picks the source-to-target
 * conversion rule.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 单据模型的业务参数
/// </summary>
public class PdaCloudBillModelParams : PdaBillModelParams
{
    public PdaCloudBillModelParams()
    {
        ErpKey = "K3Cloud";
    }

    /// <summary>源单下推目标单的转换规则</summary>
    public string RuleId { get; set; }
}
