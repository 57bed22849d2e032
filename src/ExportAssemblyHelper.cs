/*
 * Turns dictionary rows into instances of a class emitted at run time, so an attribute-driven
 * Excel exporter can handle untyped data. Column configs become properties that carry header and
 * format attributes. The type is built in a fresh dynamic assembly, and each row's values are
 * converted to the property types and set by reflection.
 */
using System.Reflection;
using System.Reflection.Emit;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// 动态导出类的一个属性
/// </summary>
public class PropertyConfig
{
    public string PropertyName { get; set; }
    public Type PropertyType { get; set; }
    public string DisplayName { get; set; }
    public int Order { get; set; }
    public string Format { get; set; }
    public bool IsIgnore { get; set; }
}

/// <summary>
/// 把字典行转成运行时生成的导出类的实例（列标题取 DisplayName），供 Excel 导出使用
/// </summary>
public static class ExportAssemblyHelper
{
    /// <summary>
    /// 按 configs 生成类 className（只取简单类型的属性，未忽略者），每个字典生成一个实例；字典中没有的键留默认值
    /// </summary>
    public static List<object> ExportConvertToDynamicClassList(List<Dictionary<string, object>> rows, string className, List<PropertyConfig> configs)
    {
        // Ignored and non-simple columns are dropped, and only the first config for each property
        // name is kept, because a type cannot declare the same property twice; the rest are sorted
        // by Order.
        var columns = configs.Where(u => !u.IsIgnore && IsSimple(u.PropertyType))
            .GroupBy(u => u.PropertyName).Select(g => g.First()).OrderBy(u => u.Order).ToList();
        // A new assembly name on every call lets repeated calls emit a type with the same
        // className.
        var assemblyName = new AssemblyName("DynamicExport" + Guid.NewGuid().ToString("N"));
        var module = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run).DefineDynamicModule(assemblyName.Name);
        var typeBuilder = module.DefineType(className, TypeAttributes.Public);
        typeBuilder.SetCustomAttribute(Type.EmptyTypes, System.Array.Empty<object>(), new ExcelExporterAttribute { AutoFitAllColumn = true });
        foreach (var column in columns)
        {
            var prop = typeBuilder.AddProperty(column.PropertyName, column.PropertyType);
            var header = new ExporterHeaderAttribute { DisplayName = column.DisplayName, Format = column.Format };
            // DisplayName and Format come from the column; most of the other attribute arguments
            // are the values of a new ExporterHeaderAttribute.
            prop.SetCustomAttribute<Attribute>(
                new[] { typeof(string), typeof(float), typeof(string), typeof(bool), typeof(bool), typeof(bool), typeof(int), typeof(Magicodes.IE.Core.KnownColor) },
                new object[] { header.DisplayName, header.FontSize, header.Format, header.IsBold, header.IsAutoFit, header.AutoCenterColumn, header.Width, (Magicodes.IE.Core.KnownColor)(-1) },
                header);
        }
        var type = typeBuilder.CreateType();
        var props = type.GetProperties().ToDictionary(u => u.Name);
        var result = new List<object>();
        foreach (var row in rows)
        {
            var item = Activator.CreateInstance(type);
            foreach (var (key, value) in row)
            {
                // Null values are skipped as well, which leaves the property at its default.
                if (value == null || !props.TryGetValue(key, out var prop)) continue;
                prop.SetValue(item, ConvertTo(value, prop.PropertyType));
            }
            result.Add(item);
        }
        return result;
    }

    private static bool IsSimple(Type type)
    {
        if (type == null) return false;
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid);
    }

    private static object ConvertTo(object value, Type type)
    {
        var target = Nullable.GetUnderlyingType(type) ?? type;
        // A value that is already of the underlying type passes through unchanged; for example, a
        // long is kept as is for a long? property.
        if (target.IsInstanceOfType(value)) return value;
        if (target.IsEnum) return value is string s ? System.Enum.Parse(target, s, true) : System.Enum.ToObject(target, value);
        if (target == typeof(Guid)) return Guid.Parse(value.ToString()!);
        // A DateTime becomes a DateTimeOffset through its constructor; other values are parsed
        // from their text.
        if (target == typeof(DateTimeOffset)) return value is DateTime d ? new DateTimeOffset(d) : DateTimeOffset.Parse(value.ToString()!);
        // All other targets go through Convert.ChangeType, which throws when the conversion fails,
        // for example the string "abc" for a decimal property.
        return Convert.ChangeType(value, target);
    }
}
