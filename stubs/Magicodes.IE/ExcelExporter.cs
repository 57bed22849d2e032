// Stand-in for Magicodes.IE: writes lists and tables to .xlsx through EPPlus, headers from [ExporterHeader].
using System.ComponentModel;
using System.Data;
using System.Reflection;
using Magicodes.ExporterAndImporter.Core;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Magicodes.ExporterAndImporter.Excel
{
    public class ExcelExporter : IExporter
    {
        public Task<byte[]> ExportAsByteArray<T>(ICollection<T> dataItems)
        {
            var type = typeof(T);
            // A list typed as object takes the columns of its items' own type.
            if ((type == typeof(object) || type.IsAbstract) && dataItems?.Count > 0 && dataItems.First() is { } first) type = first.GetType();
            return Task.FromResult(Write(type, dataItems?.Cast<object>()));
        }

        /// <summary>Items (objects or dictionaries by property name) written with the columns of modelType.</summary>
        public Task<byte[]> ExportAsByteArray<T>(ICollection<T> dataItems, Type modelType) => Task.FromResult(Write(modelType, dataItems?.Cast<object>()));

        public async Task Export<T>(string fileName, ICollection<T> dataItems) => await Save(fileName, await ExportAsByteArray(dataItems));

        public async Task Export(string fileName, DataTable dataItems)
        {
            var cols = dataItems.Columns.Cast<DataColumn>().Select(c => new Column { Header = c.ColumnName }).ToList();
            var rows = dataItems.Rows.Cast<DataRow>().Select(r => dataItems.Columns.Cast<DataColumn>().Select(c => r[c] is DBNull ? null : r[c]).ToArray());
            await Save(fileName, WriteSheet(dataItems.TableName, false, cols, rows));
        }

        static async Task Save(string fileName, byte[] bytes)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            await File.WriteAllBytesAsync(fileName, bytes);
        }

        class Column
        {
            public string Header;
            public ExporterHeaderAttribute Att;
            public PropertyInfo Prop;
        }

        static byte[] Write(Type type, IEnumerable<object> items)
        {
            var cols = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => new Column { Prop = p, Att = p.GetCustomAttribute<ExporterHeaderAttribute>(true) })
                .Where(c => c.Att?.IsIgnore != true)
                .OrderBy(c => c.Att?.ColumnIndex ?? 0).ToList();
            foreach (var c in cols) c.Header = string.IsNullOrEmpty(c.Att?.DisplayName) ? c.Prop.Name : c.Att.DisplayName;
            var rows = (items ?? []).Select(item => cols.Select(c => item is IDictionary<string, object> d
                ? (d.TryGetValue(c.Prop.Name, out var v) ? v : null)
                : c.Prop.DeclaringType.IsInstanceOfType(item) ? c.Prop.GetValue(item) : null).ToArray());
            var sheet = type.GetCustomAttribute<ExcelExporterAttribute>(true);
            return WriteSheet(sheet?.Name, sheet?.AutoFitAllColumn == true, cols, rows);
        }

        static byte[] WriteSheet(string sheetName, bool autoFitAll, List<Column> cols, IEnumerable<object[]> rows)
        {
            using var package = new ExcelPackage();
            var ws = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName);
            for (var c = 0; c < cols.Count; c++)
            {
                var cell = ws.Cells[1, c + 1];
                cell.Value = cols[c].Header;
                cell.Style.Font.Bold = cols[c].Att?.IsBold ?? true;
                if (cols[c].Att?.FontSize > 0) cell.Style.Font.Size = cols[c].Att.FontSize;
            }
            var r = 1;
            var widths = cols.Select(c => TextWidth(c.Header)).ToArray();
            foreach (var row in rows)
            {
                r++;
                for (var c = 0; c < cols.Count; c++)
                {
                    var value = CellValue(row[c]);
                    if (value == null) continue;
                    var cell = ws.Cells[r, c + 1];
                    cell.Value = value;
                    var format = cols[c].Att?.Format;
                    if (string.IsNullOrEmpty(format) && value is DateTime) format = "yyyy-MM-dd HH:mm:ss";
                    if (!string.IsNullOrEmpty(format)) cell.Style.Numberformat.Format = format;
                    widths[c] = Math.Max(widths[c], TextWidth(value is DateTime dt ? dt.ToString(format) : Convert.ToString(value)));
                }
            }
            for (var c = 0; c < cols.Count; c++)
            {
                var att = cols[c].Att;
                if (att?.Width > 0) ws.Column(c + 1).Width = att.Width;
                else if (autoFitAll || att?.IsAutoFit == true) ws.Column(c + 1).Width = Math.Min(widths[c] + 2, 80);
                if (att?.AutoCenterColumn == true) ws.Column(c + 1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            }
            return package.GetAsByteArray();
        }

        // Wide (CJK) characters take two units of column width.
        static int TextWidth(string text) => text?.Sum(ch => ch > 0x2E80 ? 2 : 1) ?? 0;

        static object CellValue(object value)
        {
            switch (value)
            {
                case null: return null;
                case DateTimeOffset dto: return dto.DateTime;
                case Enum e:
                    var field = e.GetType().GetField(e.ToString());
                    return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? e.ToString();
                // Excel keeps 15 digits: larger integers (ids) go as text so that they come back whole.
                case long l when Math.Abs(l) > 999_999_999_999_999L: return l.ToString();
                case ulong ul when ul > 999_999_999_999_999UL: return ul.ToString();
                case string or bool or DateTime or TimeSpan: return value;
                default: return value.GetType().IsPrimitive || value is decimal ? value : value.ToString();
            }
        }
    }
}
