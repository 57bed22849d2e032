/*
 * One value and label pair for a drop-down column; the implicit conversion lets it be used as a
 * value-to-label dictionary entry.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 下拉列的选项
/// </summary>
public class PdaColumnOption
{
    public PdaColumnOption(string value, string label)
    {
        Value = value;
        Label = label;
    }

    public string Value { get; set; }
    public string Label { get; set; }

    /// <summary>作为下拉选项字典的一项(值 -> 显示文本)</summary>
    public static implicit operator KeyValuePair<string, string>(PdaColumnOption option) => new(option.Value, option.Label);
}
