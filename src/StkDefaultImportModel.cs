/*
 * Import mapping that reads barcode navigation columns from a single field and leaves every other
 * navigation column to the base DefaultImportModel.
 */
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// Default导入映射类
    /// </summary>
    public class StkDefaultImportModel : DefaultImportModel
    {
        protected override List<ImportField> GetNavColImportFields(EntityMaintenance entityMaintenance, EntityInfo entityInfo,
            EntityColumnInfo navCol, string parentPropName, string parentPropDescription, ushort level)
        {
            // For a BdBarcode navigation only its Barcode property is imported, matching the
            // export model, so the base expansion and the level argument are skipped.
            if (navCol.UnderType == typeof(BdBarcode))
            {
                return new List<ImportField>
                {
                    GenNavColImportField(entityMaintenance, entityInfo, navCol, "Barcode", parentPropName, parentPropDescription, true)
                };
            }

            return base.GetNavColImportFields(entityMaintenance, entityInfo, navCol, parentPropName, parentPropDescription, level);
        }
    }
}
