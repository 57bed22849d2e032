/*
 * Export mapping that turns barcode navigation columns into a single exported field and leaves
 * every other navigation column to the base DefaultExportModel.
 */
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// Default导出映射类
    /// </summary>
    public class StkDefaultExportModel : DefaultExportModel
    {
        protected override List<ExportField> GetNavColExportFields(EntityMaintenance entityMaintenance, EntityInfo entityInfo,
            EntityColumnInfo navCol, string parentPropName, string parentPropDescription, ushort level)
        {
            // For a BdBarcode navigation only its Barcode property is exported, so the base
            // expansion is skipped and the level argument goes unused.
            if (navCol.UnderType == typeof(BdBarcode))
            {
                return new List<ExportField>
                {
                    GenNavColExportField(entityMaintenance, entityInfo, navCol, "Barcode", parentPropName, parentPropDescription, true)
                };
            }

            return base.GetNavColExportFields(entityMaintenance, entityInfo, navCol, parentPropName, parentPropDescription, level);
        }
    }
}
