namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 下拉选项的添加
/// </summary>
public static class PdaColumnOptionExtension
{
    /// <summary>添加一个选项(同值的选项被替换)</summary>
    public static void Add(this Dictionary<string, string> options, PdaColumnOption option) => options[option.Value] = option.Label;
}
