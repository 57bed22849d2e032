/*
 * Extends the stock count export so that a navigation column pointing at a material also exports
 * that material's standard price. The price field comes after the fields the base class produces.
 */
using Lanvirex.Core.Entity;
using SqlSugar;
using Lanvirex.Core;

namespace Lanvirex.Application.Proj
{
    /// <summary>
    /// 库存盘点-导出Model
    /// </summary>
    public class ProjStockCycleExportModel : StkDefaultExportModel
    {
        protected override List<ExportField> GetNavColExportFields(EntityMaintenance entityMaintenance, EntityInfo entityInfo, EntityColumnInfo navCol, string parentPropName, string parentPropDescription,
            ushort level)
        {
            var exportFieldList =  base.GetNavColExportFields(entityMaintenance,entityInfo,navCol,parentPropName, parentPropDescription, level);
            // The match is on the column's underlying type, so only material navigations gain the
            // extra field.
            if (navCol.UnderType == typeof(BdMaterial))
            {
                var stdPriceField = GenNavColExportField(entityMaintenance, entityInfo, navCol, nameof(Core.Entity.BdMaterial.StdPrice),parentPropName, parentPropDescription,true);
                // Replaces the generated header text with a fixed caption.
                stdPriceField.ExporterHeader.DisplayName = "物料标准成本";
                exportFieldList.Add(stdPriceField);
            }

            return exportFieldList;
        }
    }
     
}
