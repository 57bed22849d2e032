/*
 * Builds the outbound stock import field list from the default model's fields, minus any field
 * declared on the barcode entry type.
 */
namespace Lanvirex.Application;

/// <summary>
/// StkOutStockImportModel 类的导入模型
/// </summary>
public class StkOutStockImportModel : StkDefaultImportModel
{
    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level = 0)
    {
        var all = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);
        // Filtering runs after the base call, so all other fields keep their base order.
        all.RemoveAllWhere(u => u.DeclareType == typeof(StkOutStockBarcodeEntry));
        return all;
    }
}
