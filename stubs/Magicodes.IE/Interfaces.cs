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
    }
}
