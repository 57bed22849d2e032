namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 多语言文本
/// </summary>
public class MultiLangText
{
    /// <summary>
    /// 语言ID
    /// </summary>
    public int Key { get; set; }

    /// <summary>
    /// 文本信息
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public override string ToString()
    {
        return Value;
    }

    /// <summary>
    /// 获取默认的多语言值
    /// </summary>
    /// <param name="texts">多语言文本</param>
    /// <returns>用户语言文本</returns>
    public static string GetDefaultValue(IEnumerable<MultiLangText> texts)
    {
        // An array is used as is; any other sequence is copied once, so a lazy query is not
        // enumerated twice.
        var array = texts as MultiLangText[] ?? texts.ToArray();
        // An empty set of texts yields an empty string rather than throwing from First().
        if (!array.Any()) return "";

        // 默认以简体中文(key=2052)为主
        var result = array.FirstOrDefault(u => u.Key == 2052) ??
            array.First();
        // With no 2052 entry the first text wins, e.g. keys [1033, 3076] return the 1033 value.
        return result.Value;
    }
}
