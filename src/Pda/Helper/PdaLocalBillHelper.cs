/*
 * Resolves property paths such as "Material.Number" on entities. A path is split on "." or "|||"
 * into steps, and each step is matched without regard to case among public instance properties.
 * GetValue walks the path through GetPropertyValue and returns null as soon as a step is null or
 * unknown. GetColumnDescription walks the types along the same path to build a caption from
 * SqlSugar table and column descriptions, and throws Pda1008 for an unknown step.
 */
using Admin.NET.Core;

using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lanvirex.Application.Pda.Helper;

public class PdaLocalBillHelper
{
    public static object? GetValue<T>(T t, string propertyName)
    {
        // Empty segments are dropped, so an empty path yields no steps and the method returns
        // null.
        var parts = propertyName.Split(new[] { ".", "|||" }, StringSplitOptions.RemoveEmptyEntries);
        object? current = t;

        for (int i = 0; i < parts.Length; i++)
        {
            if (current == null) return null;
            current = GetPropertyValue(current, parts[i]);
            if (i == parts.Length - 1) return current;
        }

        return null;
    }

    public static string GetColumnDescription<T>(T t, string propertyName) where T : EntityBaseId
    {
        var parts = propertyName.Split(new[] { ".", "|||" }, StringSplitOptions.RemoveEmptyEntries);
        var t1 = t.GetType();
        List<string> strings = new List<string>();
        for (int i = 0; i < parts.Length; i++)
        {
            var property = t1.GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1008, propertyName);
            }
            // Every step before the last must be a class other than string, because the walk goes
            // on into that type's properties.
            if (i != parts.Length - 1)
            {
                if (!property.PropertyType.IsClass || property.PropertyType == typeof(string))
                {
                    throw Oops.Bah($"PDA扫描合并[{propertyName}]配置[{parts[i]}]不是Class类型");
                }
                var sugarProps = property.PropertyType.GetCustomAttribute<SqlSugar.SugarTable>();
                if (sugarProps != null)
                {
                    strings.Add(sugarProps.TableDescription);
                    t1 = property.PropertyType;
                }
            }
            else if (property!.GetCustomAttributes(typeof(SqlSugar.SugarColumn), true).FirstOrDefault() is SqlSugar.SugarColumn column)
            {
                strings.Add(column.ColumnDescription);
            }
        }

        if (strings.Count > 0)
        {
            // Descriptions are joined with no separator, so a table description runs straight into
            // the column description; if none was found, the raw path is returned.
            return string.Join("", strings);
        }
        return propertyName;
    }

    private static object? GetPropertyValue(object? o, string propertyName)
    {
        var v = o;
        if (v is ExtensionObject eo)
        {
            // An ExtensionObject is read by its indexer, so its keys need no matching property.
            v = eo[propertyName];
        }
        else
        {
            var property = v.GetType().GetProperty(propertyName,
              BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

            // An unknown property name yields null here rather than an error, unlike
            // GetColumnDescription.
            if (property == null) return null;

            v = property.GetValue(v, null);
        }
        return v;
    }

}
