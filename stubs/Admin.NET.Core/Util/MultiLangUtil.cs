// Stand-in for Admin.NET.Core: the text of a multi-language name in the current language, through Furion's localizer.
using Furion.Localization;

namespace Admin.NET.Core;

public static class MultiLangUtil
{
    /// <summary>The localized text of the name; null when the name is empty or has no text in the resources.</summary>
    public static string GetMultiLangValue(string multiLangName)
    {
        if (string.IsNullOrWhiteSpace(multiLangName)) return null;
        var text = L.Text[multiLangName];
        return text.ResourceNotFound ? null : text.Value;
    }
}
