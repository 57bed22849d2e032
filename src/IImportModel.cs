namespace Lanvirex.Application;

/// <summary>Builds the run-time Excel import model of an entity type (and its fields).</summary>
public interface IImportModel
{
    (List<ImportField> ImportFields, Type ImportType) GetImportModelType(EntityMaintenance entityMaintenance, Type entityType, bool isUsedForTemplate);
}
