// Stand-in for Magicodes.IE: the exporter and importer interfaces, and the IsNullable type helper.
using Magicodes.ExporterAndImporter.Core.Models;

namespace Magicodes.ExporterAndImporter.Core
{
    public interface IExporter
    {
        Task<byte[]> ExportAsByteArray<T>(ICollection<T> dataItems);
    }

    public interface IImporter
    {
        Task<ImportResult<T>> Import<T>(Stream stream);
        Task<byte[]> GenerateTemplateBytes<T>();
    }
}

namespace Magicodes.ExporterAndImporter.Core.Extension
{
    public static class TypeExtensions
    {
        public static bool IsNullable(this Type type) => Nullable.GetUnderlyingType(type) != null;

        /// <summary>A DataTable with one column per public property of T and one row per item.</summary>
        public static System.Data.DataTable ToDataTable<T>(this IEnumerable<T> source)
        {
            var props = typeof(T).GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
            var table = new System.Data.DataTable(typeof(T).Name);
            foreach (var p in props) table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (var item in source ?? []) table.Rows.Add(props.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
