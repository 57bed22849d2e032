// Stand-in for Furion's localization: L.Text and "text".L() give back the text itself, formatted with the args.
using Microsoft.Extensions.Localization;

namespace Furion.Localization;

public static class L
{
    /// <summary>The text localizer: L.Text["a {0}", x] is "a " + x.</summary>
    public static IStringLocalizer Text { get; } = new TextLocalizer();

    private sealed class TextLocalizer : IStringLocalizer
    {
        public LocalizedString this[string name] => new(name, name, true);
        public LocalizedString this[string name, params object[] arguments] =>
            new(name, arguments == null || arguments.Length == 0 ? name : string.Format(name, arguments), true);
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => [];
    }
}

public static class LocalizationStringExtensions
{
    /// <summary>"text".L(args): the text, formatted with the args.</summary>
    public static string L(this string text, params object[] args) => Furion.Localization.L.Text[text, args];
}
