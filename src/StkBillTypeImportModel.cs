/*
 * Builds the import field list for bill types. It keeps every field from the base import model but
 * marks each field declared on the next-entry type as not required, so the import does not demand
 * values for them.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public class StkBillTypeImportModel : DefaultImportModel
{
    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
    {
        var res = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);
        foreach (var item in res.Where(u => u.DeclareType == typeof(StkBillTypeNextEntry)))
        {
            item.SetRequired(false);
        }

        return res;
    }
}
