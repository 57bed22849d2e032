// Stand-in for Admin.NET.Core's enum helper: the [Description] text of an enum value, else its name.
using System.ComponentModel;
using System.Reflection;

namespace Admin.NET.Core;

public static class EnumExtension
{
    public static string GetDescription(this Enum value)
    {
        if (value == null) return null;
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }
}
