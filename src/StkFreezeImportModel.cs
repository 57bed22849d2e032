/*
 * Builds the importable field list from the default stock import model, then drops every field
 * declared by the freeze barcode entry type.
 */
namespace Lanvirex.Application;

/// <summary>
/// 盘点导入数据模型
/// </summary>
public class StkFreezeImportModel : StkDefaultImportModel
{
    /// <inheritdoc />
    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType,
        string parentPropName = "", string parentPropDescription = "", ushort level = 0)
    {
        // The base call gets the unchanged arguments, so level and parent naming follow the
        // default rules.
        var fields = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);

        fields.RemoveAllWhere(u => u.DeclareType == typeof(StkFreezeBarcodeEntry)); //移除条码实体字段

        return fields;

    }
}
