/*
 * Sets up barcode import on top of DefaultImportModel. It keeps the default field setup and then
 * marks Barcode and MaterialNumber as level-1 group fields.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Core;
using Newtonsoft.Json.Converters;
using System.Dynamic;

namespace Lanvirex.Application
{
    /// <summary>
    /// 条码档案导入参数
    /// </summary>
    public class BarBarcodeImportModel : DefaultImportModel
    {
        /// <summary>
        /// 设置导入的分组字段
        /// </summary>
        protected override void BeforeBuildType(EntityInfo BarBarcodeImportDto, List<ImportField> importFields)
        {
            // Runs the default setup first, so the two group levels set below are applied after
            // it.
            base.BeforeBuildType(BarBarcodeImportDto, importFields);
            // First throws InvalidOperationException if no field has this name, so importFields
            // must contain both Barcode and MaterialNumber.
            importFields.First(u => u.FieldName == "Barcode").GroupFieldLevel = 1;  // 条码
            importFields.First(u => u.FieldName == "MaterialNumber").GroupFieldLevel = 1;  // 物料编码
        }
    }
}
