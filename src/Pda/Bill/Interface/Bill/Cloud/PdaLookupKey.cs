namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 选择模型的 Key
/// </summary>
public enum PdaLookupKey
{
    ORG_Organizations,
}
