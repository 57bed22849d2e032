// Stand-in for Stimulsoft.Report (a report renderer, not rebuilt): loads a template, takes the registered data and renders one plain text page per data row.
using System.Collections;
using System.Data;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        /// <summary>
        /// This stub's enum has only Pdf, and ExportDocument throws for any other value, while
        /// Stimulsoft's StiExportFormat lists many formats, such as Excel, Word and Html.
        /// </summary>
        Pdf,
    }

    /// <summary>Pages to export, counted from 1.</summary>
    public class StiPagesRange
    {
        public StiPagesRange(int pageNumber) => PageNumber = pageNumber;
        public int PageNumber { get; }
    }

    /// <summary>One rendered page: its lines of text.</summary>
    public class StiPage
    {
        public List<string> Lines { get; } = new();
    }

    public class StiReport
    {
        public StiReport() => Dictionary = new StiDictionary(this);

        public static StiReport CreateNewReport() => new();

        public string ReportFile { get; set; } = "";
        internal string ReportName { get; set; } = "";
        public string[] ReferencedAssemblies { get; set; } = ["System.Dll", "System.Data.Dll"];
        public StiDictionary Dictionary { get; }
        public List<StiPage> RenderedPages { get; } = new();

        internal List<(string Name, object Data)> BusinessObjectsData { get; } = new();
        internal List<DataSet> DataSets { get; } = new();

        /// <summary>Loads a template; its Dictionary's BusinessObjects and Variables (arrays or objects of items) are read.</summary>
        public void LoadFromJson(string json)
        {
            // This stub reads only ReportName and the dictionary's business objects and variables,
            // ignoring pages and components, unlike Stimulsoft, which loads the whole template.
            // Every variable is typed as string and writable, whatever type the template gives.
            var root = JObject.Parse(json);
            ReportName = (string)root["ReportName"] ?? "";
            var dict = root["Dictionary"];
            foreach (var bo in Items(dict?["BusinessObjects"])) Dictionary.BusinessObjects.Add(ReadBusinessObject(bo));
            foreach (var v in Items(dict?["Variables"]))
                Dictionary.Variables.Add(new StiVariable((string)v["Category"] ?? "", (string)v["Name"], (string)v["Alias"] ?? (string)v["Name"], typeof(string), (string)v["Value"] ?? "", false));
        }

        static IEnumerable<JToken> Items(JToken token) => token switch
        {
            JArray a => a,
            JObject o => o.Properties().Select(u => u.Value),
            _ => [],
        };

        static StiBusinessObject ReadBusinessObject(JToken token)
        {
            var bo = new StiBusinessObject { Name = (string)token["Name"], Alias = (string)token["Alias"] ?? (string)token["Name"], Category = (string)token["Category"] ?? "" };
            if (token["Guid"] != null) bo.Guid = (string)token["Guid"];
            foreach (var c in Items(token["Columns"])) bo.Columns.Add(new StiDataColumn { Name = (string)c["Name"], Alias = (string)c["Alias"] ?? (string)c["Name"] });
            foreach (var child in Items(token["BusinessObjects"])) bo.BusinessObjects.Add(ReadBusinessObject(child));
            return bo;
        }

        public void RegBusinessObject(string name, object value)
        {
            BusinessObjectsData.RemoveAll(u => u.Name == name);
            BusinessObjectsData.Add((name, value));
        }

        public void RegData(DataSet dataSet) => DataSets.Add(dataSet);

        public Task RegDataAsync(DataSet dataSet)
        {
            RegData(dataSet);
            return Task.CompletedTask;
        }

        /// <summary>One page per row of the first registered business object (else of the first data set table); one page if there is none.</summary>
        public void Render()
        {
            RenderedPages.Clear();
            var rows = new List<object>();
            string sourceName = null;
            if (BusinessObjectsData.Count > 0)
            {
                var (name, data) = BusinessObjectsData[0];
                sourceName = name;
                if (data is IEnumerable list and not string) rows.AddRange(list.Cast<object>());
                else if (data != null) rows.Add(data);
            }
            else if (DataSets.FirstOrDefault()?.Tables.Cast<DataTable>().FirstOrDefault() is { } table)
            {
                sourceName = table.TableName;
                rows.AddRange(table.Rows.Cast<DataRow>());
            }
            if (rows.Count == 0) rows.Add(null);
            for (var i = 0; i < rows.Count; i++)
            {
                var page = new StiPage();
                page.Lines.Add(string.IsNullOrEmpty(ReportFile) ? ReportName : ReportFile);
                page.Lines.Add($"Page {i + 1}/{rows.Count}");
                foreach (var v in Dictionary.Variables) page.Lines.Add($"{v.Alias ?? v.Name}: {v.Value}");
                if (rows[i] != null) WriteRow(page.Lines, rows[i], sourceName == null ? null : Dictionary.BusinessObjects[sourceName], "");
                RenderedPages.Add(page);
            }
        }

        public Task RenderAsync()
        {
            Render();
            return Task.CompletedTask;
        }

        static void WriteRow(List<string> lines, object row, StiBusinessObject bo, string indent)
        {
            foreach (var (name, value) in Fields(row))
            {
                if (value is IEnumerable list and not string && StiBusinessObject.ElementType(value.GetType()) != null)
                {
                    var child = bo?.BusinessObjects[name];
                    lines.Add($"{indent}{child?.Alias ?? name}:");
                    foreach (var item in list) WriteRow(lines, item, child, indent + "  ");
                }
                else lines.Add($"{indent}{bo?.Columns[name]?.Alias ?? name}: {value}");
            }
        }

        static IEnumerable<(string, object)> Fields(object row) => row switch
        {
            IDictionary<string, object> d => d.Select(u => (u.Key, u.Value)),
            DataRow r => r.Table.Columns.Cast<DataColumn>().Select(c => (c.Caption, r[c] is DBNull ? null : r[c])),
            _ when row.GetType().IsPrimitive || row is string or decimal or DateTime => [("Value", row)],
            _ => row.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).Select(p => (p.Name, p.GetValue(row))),
        };

        internal static Type ItemType(object data)
        {
            if (data is IEnumerable list and not string)
                return StiBusinessObject.ElementType(data.GetType()) ?? list.Cast<object>().FirstOrDefault()?.GetType();
            return data?.GetType();
        }

        public void ExportDocument(StiExportFormat format, Stream stream, StiExportSettings settings = null)
        {
            if (RenderedPages.Count == 0) Render();
            switch (format)
            {
                case StiExportFormat.Pdf: new StiPdfExportService().ExportPdf(this, stream, settings as StiPdfExportSettings); break;
                default: throw new NotSupportedException(format.ToString());
            }
        }

        public Task ExportDocumentAsync(StiExportFormat format, Stream stream, StiExportSettings settings = null)
        {
            ExportDocument(format, stream, settings);
            return Task.CompletedTask;
        }
    }
}
