// Stand-in for Admin.NET.Core's row data masking: string values of members marked sensitive are masked.
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Admin.NET.Core;

public static class DataMaskExtension
{
    /// <summary>Masks, in place, the string members whose [DataType] is PhoneNumber, EmailAddress or Password (keeps the first and last character).</summary>
    public static void MaskSensitiveData(this object obj)
    {
        if (obj == null || obj is IDictionary<string, object>) return;
        foreach (var p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetIndexParameters().Length == 0))
        {
            var kind = p.GetCustomAttribute<DataTypeAttribute>()?.DataType;
            if (kind is not (DataType.PhoneNumber or DataType.EmailAddress or DataType.Password)) continue;
            var s = (string)p.GetValue(obj);
            if (string.IsNullOrEmpty(s) || s.Length <= 2) continue;
            p.SetValue(obj, s[0] + new string('*', s.Length - 2) + s[^1]);
        }
    }
}
