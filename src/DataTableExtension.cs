/*
 * Turns DataTable rows into dictionaries keyed by column name, one dictionary per row in row
 * order. DBNull becomes null, so callers can use plain null checks on the values.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application;

public static class DataTableExtension
{
    /// <summary>
    /// DataTable转换为List集合（Dictionary）
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public static List<Dictionary<string, object>> ToDictionary(this DataTable table)
    {
        var result = new List<Dictionary<string, object>>();
        // A null table gives an empty list instead of throwing.
        if (table == null)
            return result;

        foreach (DataRow row in table.Rows)
        {
            // Keys ignore case, so dict["NAME"] and dict["name"] reach the same column.
            var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn col in table.Columns)
            {
                var val = row[col] == DBNull.Value ? null : row[col];
                dict.Add(col.ColumnName, val);
            }

            result.Add(dict);
        }

        return result;
    }

    /// <summary>
    /// DataRow转换为Dictionary
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public static Dictionary<string, object> ToDictionary(this DataRow row)
    {
        var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // A null row gives an empty dictionary; otherwise the row's own table supplies the
        // columns.
        if (row == null)
            return dict;

        foreach (DataColumn col in row.Table.Columns)
        {
            var val = row[col] == DBNull.Value ? null : row[col];
            dict.Add(col.ColumnName, val);
        }

        return dict;
    }
}
