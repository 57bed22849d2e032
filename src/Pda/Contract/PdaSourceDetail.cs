namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// Pda单据详情
/// </summary>
public class PdaSourceDetail : PdaDetailBase
{
}
