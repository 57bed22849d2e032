namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 选择模型(基础资料或源单), 按 LookupKey 登记在 PdaProxy.BasicModels
/// </summary>
public interface IPdaLookupModel
{
    string LookupKey { get; }
}
