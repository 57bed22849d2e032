/*
 * Builds a DataTable from a list of dictionaries. Each key seen in any dictionary becomes one
 * column, and GetColumnType picks that column's type from the key's non-null values. Each
 * dictionary then becomes one row, in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application;

public static class DictionaryExtension
{
    public static DataTable ToDataTable(this List<Dictionary<string, object>> list)
    {
        DataTable dataTable = new DataTable();

        // 使用所有字典的Keys构建完整列集合（取并集）
        var allColumnNames = list.SelectMany(d => d.Keys).Distinct();
        foreach (var columnName in allColumnNames)
        {
            Type columnType = GetColumnType(list, columnName);
            DataColumn dataColumn = new DataColumn(columnName, columnType);
            dataTable.Columns.Add(dataColumn);
        }

        // 添加行（处理缺失列的情况）
        foreach (var dict in list)
        {
            DataRow dataRow = dataTable.NewRow();
            foreach (var item in dict)
            {
                if (dataTable.Columns.Contains(item.Key))
                {
                    // Null values are stored as DBNull. Columns whose key a dictionary lacks are
                    // left unset, so that row holds DBNull there.
                    dataRow[item.Key] = item.Value ?? DBNull.Value;
                }
            }

            dataTable.Rows.Add(dataRow);
        }

        return dataTable;
    }

    /// <summary>
    /// 确定列的具体类型
    /// </summary>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    private static Type GetColumnType(List<Dictionary<string, object>> list, string key)
    {
        // 跳过空值，收集有效值
        var validValues = list
            .Where(d => d.ContainsKey(key) && d[key] != null)
            .Select(d => d[key])
            .ToList();

        if (!validValues.Any())
            return typeof(string); // 全空列默认为string

        // The first non-null value sets the starting type. A later value of another type keeps
        // that type if the value derives from it, switches to the value's type if that type is a
        // base of it, and otherwise makes the column string and stops. Example: an int then a long
        // gives string, since neither type derives from the other.
        var firstValue = validValues.First();
        var type = firstValue.GetType();

        // 检查类型一致性
        foreach (var value in validValues)
        {
            if (value.GetType() != type)
            {
                if (type.IsInstanceOfType(value))
                    // 值为当前类型的子类（保留父类类型）
                    type = type.IsInstanceOfType(value) ? type : value.GetType();
                else if (value.GetType().IsAssignableFrom(type))
                    // 值为当前类型的父类（改用父类类型）
                    type = value.GetType();
                else
                {
                    // 完全不兼容则回退到字符串
                    type = typeof(string);
                    break;
                }
            }
        }

        return type;
    }
}
