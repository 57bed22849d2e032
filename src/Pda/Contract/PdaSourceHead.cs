namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 扫描单据的Head
/// </summary>
public class PdaSourceHead : PdaHeadBase
{
}
