// Stand-in for Admin.NET.Core: string helper the plant reports call on device readings.
using System.Globalization;
using System.Text.RegularExpressions;

namespace Admin.NET.Core.Service.Plc;

public static class AdminStringHelper
{
    /// <summary>The first number in the text (e.g. "12.5 m" gives 12.5); 0 when it holds none.</summary>
    public static decimal RetainNumbers(string text)
    {
        var match = Regex.Match(text ?? "", @"-?\d+(\.\d+)?");
        return match.Success ? decimal.Parse(match.Value, CultureInfo.InvariantCulture) : 0;
    }
}
