/*
 * Reads public instance properties by name, walking from the runtime type up through its base
 * types. A property that a subclass redeclares with the same name therefore resolves to the
 * most-derived one instead of raising an ambiguity error.
 */
using System.Reflection;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 同步对象的属性读取：子类重新声明的同名属性取最末一层（GetProperty 会因同名而报歧义）
/// </summary>
internal static class EsPropertyHelper
{
    public static PropertyInfo Find(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var prop = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (prop != null) return prop;
        }
        return null;
    }

    /// <summary>
    /// 属性值；obj 为空或没有该属性时为 null
    /// </summary>
    public static object Value(object obj, string name)
    {
        return obj == null ? null : Find(obj.GetType(), name)?.GetValue(obj);
    }
}
