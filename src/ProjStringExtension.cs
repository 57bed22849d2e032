/*
 * Helpers for text fields that may hold several values. IsNeedSplit tests for a comma, space, tab,
 * CR or LF, and SplitStr breaks the text on those same separators.
 */
namespace Lanvirex.Application;

/// <summary>
/// 系统字符串扩展类
/// </summary>
public static class ProjStringExtension
{

    /// <summary>
    /// 是否需要调用 StringSplit 分割字符串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool IsNeedSplit(this string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        // ,空格\t\r\n
        value = value.Trim();
        // Trimming first means a single value padded with whitespace, such as " A1 ", returns
        // false.
        return value.IndexOf(",", StringComparison.Ordinal) > -1 ||
            value.IndexOf(" ", StringComparison.Ordinal) > -1 ||
            value.IndexOf("\t", StringComparison.Ordinal) > -1 ||
            value.IndexOf("\r", StringComparison.Ordinal) > -1 ||
            value.IndexOf("\n", StringComparison.Ordinal) > -1 ||
            value.IndexOf("\r\n", StringComparison.Ordinal) > -1;
    }

    /// <summary>
    /// 按照字符切割
    /// </summary>
    /// <returns></returns>
    public static string[] SplitStr(this string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return Array.Empty<string>();

        // Empty pieces are dropped, so "A1, B2\r\nC3" splits into "A1", "B2" and "C3".
        return value.Split(new string[] { ",", " ", "\t", "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
    }
}
