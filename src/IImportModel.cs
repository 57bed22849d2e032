namespace Lanvirex.Application;

public interface IImportModel
{
    (object Item1, object importModelType) GetImportModelType(object entityMaintenance, Type entityType, bool arg3);
}
