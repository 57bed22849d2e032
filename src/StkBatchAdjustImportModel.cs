/*
 * Builds the import field list for batch adjustments. It takes the fields produced by the base
 * stock import model and removes every field declared on the barcode entry type, so those columns
 * are not offered when importing.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public class StkBatchAdjustImportModel : StkDefaultImportModel
{
    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
    {
        var res = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);
        res.RemoveAllWhere(u => u.DeclareType == typeof(StkBatchAdjustBarcodeEntry));

        return res;
    }
}
