namespace Lanvirex.Application;

/// <summary>Builds the run-time Excel export model of an entity type (and its fields).</summary>
public interface IExportModel
{
    (List<ExportField> exportFields, Type exportModelType) GetExportModelType(EntityMaintenance entityMaintenance, Type entityType);
}
