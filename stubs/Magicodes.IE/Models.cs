// Stand-in for Magicodes.IE: the import result with its row and template errors.
namespace Magicodes.ExporterAndImporter.Core.Models
{
    public class ImportResult<T>
    {
        public ICollection<T> Data { get; set; } = new List<T>();
        public IList<DataRowErrorInfo> RowErrors { get; set; } = new List<DataRowErrorInfo>();
        public IList<TemplateErrorInfo> TemplateErrors { get; set; } = new List<TemplateErrorInfo>();
        public Exception Exception { get; set; }
        public bool HasError => Exception != null || RowErrors.Count > 0 || TemplateErrors.Count > 0;
    }

    /// <summary>The errors of one sheet row (Excel row number), by column header.</summary>
    public class DataRowErrorInfo
    {
        public int RowIndex { get; set; }
        public Dictionary<string, string> FieldErrors { get; set; } = new();
    }

    public class TemplateErrorInfo
    {
        public string RequireColumnName { get; set; }
        public string Message { get; set; }
    }
}
