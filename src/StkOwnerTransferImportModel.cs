/*
 * Removes the fields declared on StkOwnerTransferBarcodeEntry from the inherited import field
 * list.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;
public class StkOwnerTransferImportModel : StkDefaultImportModel
{
    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
    {
        var list = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);

        // Filtering on the declaring type drops each field the base class produced for that type.
        list.RemoveAllWhere(u => u.DeclareType == typeof(StkOwnerTransferBarcodeEntry));

        return list;
    }
}
