// Stand-in for Magicodes.IE: reads .xlsx rows into objects through EPPlus (columns found by [ImporterHeader] name) and writes import templates.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Core.Models;
using OfficeOpenXml;

namespace Magicodes.ExporterAndImporter.Excel
{
    public class ExcelImporter : IImporter
    {
        class Column
        {
            public PropertyInfo Prop;
            public ImporterHeaderAttribute Att;
            public string Header;
        }

        static List<Column> Columns(Type type)
        {
            var cols = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => new Column { Prop = p, Att = p.GetCustomAttribute<ImporterHeaderAttribute>(true) })
                .Where(c => c.Att?.IsIgnore != true)
                .OrderBy(c => c.Att?.ColumnIndex ?? 0).ToList();
            foreach (var c in cols) c.Header = string.IsNullOrEmpty(c.Att?.Name) ? c.Prop.Name : c.Att.Name.Trim();
            return cols;
        }

        /// <summary>
        /// The template holds only the header row (bold names, notes from Description, column
        /// formats and widths); no drop-down list is added for enum or bool columns, unlike
        /// Magicodes.IE, which adds data-validation lists for them.
        /// </summary>
        public Task<byte[]> GenerateTemplateBytes<T>()
        {
            using var package = new ExcelPackage();
            var ws = package.Workbook.Worksheets.Add("sheet1");
            var cols = Columns(typeof(T));
            for (var c = 0; c < cols.Count; c++)
            {
                var cell = ws.Cells[1, c + 1];
                cell.Value = cols[c].Header;
                cell.Style.Font.Bold = true;
                if (!string.IsNullOrEmpty(cols[c].Att?.Description)) cell.AddComment(cols[c].Att.Description, "template");
                if (!string.IsNullOrEmpty(cols[c].Att?.Format)) ws.Column(c + 1).Style.Numberformat.Format = cols[c].Att.Format;
                ws.Column(c + 1).Width = Math.Max(12, cols[c].Header.Sum(ch => ch > 0x2E80 ? 2 : 1) + 2);
            }
            return Task.FromResult(package.GetAsByteArray());
        }

        public Task<ImportResult<T>> Import<T>(Stream stream)
        {
            var result = new ImportResult<T>();
            try
            {
                using var package = new ExcelPackage(stream);
                // The header is always read from row 1 of the first worksheet, with data from row
                // 2 on; Magicodes.IE can take another sheet and header row from an [ExcelImporter]
                // attribute on the type.
                var ws = package.Workbook.Worksheets.FirstOrDefault();
                var lastRow = ws?.Dimension?.End.Row ?? 0;
                var lastCol = ws?.Dimension?.End.Column ?? 0;
                var headerCols = new Dictionary<string, int>();
                for (var c = 1; c <= lastCol; c++)
                {
                    var text = ws.Cells[1, c].Text?.Trim();
                    if (!string.IsNullOrEmpty(text)) headerCols.TryAdd(text, c);
                }
                var cols = Columns(typeof(T));
                foreach (var col in cols.Where(u => !headerCols.ContainsKey(u.Header)))
                    result.TemplateErrors.Add(new TemplateErrorInfo { RequireColumnName = col.Header, Message = $"Column \"{col.Header}\" is missing" });
                if (result.TemplateErrors.Count > 0) return Task.FromResult(result);

                for (var r = 2; r <= lastRow; r++)
                {
                    if (Enumerable.Range(1, lastCol).All(c => string.IsNullOrWhiteSpace(ws.Cells[r, c].Text))) continue;
                    var item = (T)Activator.CreateInstance(typeof(T));
                    var errors = new Dictionary<string, string>();
                    foreach (var col in cols)
                    {
                        var raw = ws.Cells[r, headerCols[col.Header]].Value;
                        try
                        {
                            var value = Convert(raw, col.Prop.PropertyType, col.Att);
                            if (value != null) col.Prop.SetValue(item, value);
                        }
                        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
                        {
                            errors[col.Header] = $"\"{raw}\" is not a valid {Nullable.GetUnderlyingType(col.Prop.PropertyType)?.Name ?? col.Prop.PropertyType.Name}";
                        }
                    }
                    var results = new List<ValidationResult>();
                    Validator.TryValidateObject(item, new ValidationContext(item), results, true);
                    foreach (var v in results)
                    {
                        var header = cols.FirstOrDefault(c => v.MemberNames.Contains(c.Prop.Name))?.Header ?? string.Join(",", v.MemberNames);
                        errors.TryAdd(header, v.ErrorMessage);
                    }
                    if (errors.Count > 0) result.RowErrors.Add(new DataRowErrorInfo { RowIndex = r, FieldErrors = errors });
                    result.Data.Add(item);
                }
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return Task.FromResult(result);
        }

        static object Convert(object raw, Type type, ImporterHeaderAttribute att)
        {
            if (raw is string s)
            {
                if (att?.AutoTrim == true) s = s.Trim();
                raw = s;
                if (s.Length == 0 && type != typeof(string)) return null;
            }
            if (raw == null) return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string)) return raw is DateTime d ? d.ToString(string.IsNullOrEmpty(att?.Format) ? "yyyy-MM-dd HH:mm:ss" : att.Format) : System.Convert.ToString(raw, CultureInfo.InvariantCulture);
            if (target == typeof(DateTime) || target == typeof(DateTimeOffset))
            {
                var dt = raw switch
                {
                    DateTime d => d,
                    double n => DateTime.FromOADate(n),
                    string text when !string.IsNullOrEmpty(att?.Format) && DateTime.TryParseExact(text, att.Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact) => exact,
                    _ => DateTime.Parse(System.Convert.ToString(raw, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                };
                return target == typeof(DateTime) ? dt : (object)new DateTimeOffset(dt);
            }
            if (target == typeof(bool) && raw is string b)
                return b switch { "是" or "1" => true, "否" or "0" => false, _ => bool.Parse(b) };
            if (target.IsEnum)
            {
                var text = System.Convert.ToString(raw, CultureInfo.InvariantCulture);
                var byDescription = target.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description == text);
                return byDescription != null ? byDescription.GetValue(null) : Enum.Parse(target, text, true);
            }
            if (target == typeof(Guid)) return Guid.Parse(raw.ToString());
            return System.Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
        }
    }
}
