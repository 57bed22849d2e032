/*
 * Narrows the inherited import field list for stock transfers by removing every field whose
 * declaring type is the transfer barcode entry entity.
 */
using System;
using System.Collections.Generic;
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Application
{
    public class StkTransferImportModel:StkDefaultImportModel
    {
        protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription,
            ushort level)
        {
            var fields = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);

            // Matching on the declaring type drops all of that entity's fields at once, whatever
            // their names.
            fields.RemoveAllWhere(u=>u.DeclareType == typeof(Lanvirex.Core.Entity.StkTransferBarcodeEntry));
            return fields;
        }
    }
}
