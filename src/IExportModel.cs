namespace Lanvirex.Application;

public interface IExportModel
{
    (List<ExportField> exportFields, Type exportModelType) GetExportModelType(object entityMaintenance, Type entityType);
}
