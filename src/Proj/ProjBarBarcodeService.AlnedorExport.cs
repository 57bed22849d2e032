/*
 * Exports packages and the barcodes inside them as one Excel sheet whose columns are built at run
 * time. AlnedorExport loads the packages by id and every barcode whose ParentPackageId points at
 * one of them, then passes both lists to PackageBarcodeExport, which ThreeInOneExport also calls.
 * PackageBarcodeExport turns each entity into a dictionary with Bar_ or Pack_ prefixed keys and
 * appends each package's values onto its barcodes' rows. It then builds a dynamic class from
 * reflected column configs and calls the generic ExcelExporter through reflection, because that
 * class type exists only at run time.
 */
using Mapster;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using OfficeOpenXml;
using SixLabors.ImageSharp;
using System.Reflection;

namespace Lanvirex.Application.Proj;

public partial class ProjBarBarcodeService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 华勤标签导出
    /// </summary>
    /// <returns></returns>
    [HttpPost("alnedorExport")]
    public virtual async Task<FileContentResult> AlnedorExport([FromBody] IdsInput input)
    {
        // 查询当前三层箱
        List<BarPackage> packages = await Rep.GetListAsync(r => input.Ids.Contains(r.Id));
        // Ids of the packages actually found; input ids with no matching row drop out here and so
        // select no barcodes.
        var packageIds = packages.Select(r => r.Id).ToList();

        // 当前所有条码
        var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => r.ParentPackageId != null && packageIds.Contains(r.ParentPackageId.Value)).ToListAsync();

        #region 导出Excel
        // The export name becomes the prefix of the downloaded file name.
        return await PackageBarcodeExport(packages, barcodes, "一码到底装箱");
        #endregion
    }
    
    public virtual async Task<FileContentResult> PackageBarcodeExport(List<BarPackage> packages, List<BarBarcode> barcodes, string exportName)
    {
        // One column config per property of BarBarcode, then per property of BarPackage; the Bar_
        // and Pack_ prefixes must equal the dictionary keys built below, because the dynamic class
        // is generated from these configs and filled from those keys.
        List<PropertyConfig> configs = new List<PropertyConfig>();
        var properties = typeof(BarBarcode).GetProperties();
        foreach (var info in properties)
        {
            var columnAttr = info.GetCustomAttribute<SugarColumn>();
            var config = new PropertyConfig();
            config.PropertyName = "Bar_" + info.Name;
            config.PropertyType = info.PropertyType;
            // A property with a SugarColumn attribute is titled 箱_ plus its ColumnDescription;
            // without the attribute the prefixed property name is used as the title.
            config.DisplayName = columnAttr == null ? "Bar_" + info.Name : "箱_" + columnAttr.ColumnDescription;
            config.Order = 0;
            config.Format = null;
            config.IsIgnore = false;
            configs.Add(config);
        }
        var properties2 = typeof(BarPackage).GetProperties();
        foreach (var info in properties2)
        {
            var columnAttr = info.GetCustomAttribute<SugarColumn>();
            var config = new PropertyConfig();
            config.PropertyName = "Pack_" + info.Name;
            config.PropertyType = info.PropertyType;
            config.DisplayName = columnAttr == null ? "Pack_" + info.Name : "托_" + columnAttr.ColumnDescription;
            config.Order = 0;
            config.Format = null;
            config.IsIgnore = false;
            configs.Add(config);
        }

        var config1 = new TypeAdapterConfig();
        config1.Default.NameMatchingStrategy(NameMatchingStrategy.Flexible); // 忽略大小写
        // Mapster turns each barcode into a dictionary from property name to value, using the
        // flexible name matching set on the line above.
        var bardicList = barcodes.Adapt<List<Dictionary<string, object>>>(config1);

        var barDicList = new List<Dictionary<string, object>>();
        foreach (Dictionary<string, object> dictionary in bardicList)
        {
            var tmp = new Dictionary<string, object>();
            foreach (var oldKV in dictionary)
            {
                tmp.Add("Bar_" + oldKV.Key, oldKV.Value);
            }

            barDicList.Add(tmp);
        }
        
        var packList = packages.Adapt<List<Dictionary<string, object>>>(config1);
        // 合并数据
        foreach (Dictionary<string, object> pack in packList)
        {
            // Finds this package's barcode rows by comparing ParentPackageId and Id as strings, so
            // 42 and 42 both become "42"; a null value compares as an empty string.
            var relBarDics = barDicList.Where(r => r.Keys.Contains("Bar_ParentPackageId") && (r["Bar_ParentPackageId"]?.ToString()??"") == (pack["Id"]?.ToString() ?? "")).ToList();
            if (relBarDics.Count > 0)
            {
                foreach (Dictionary<string, object> relBarDict in relBarDics)
                {
                    foreach (var oldKV in pack)
                    {
                        // Package fields are appended to every matching barcode row, so a package
                        // holding three barcodes yields three rows that each repeat its values.
                        relBarDict.Add("Pack_" + oldKV.Key, oldKV.Value);
                    }
                }
                // A package with barcodes gets no row of its own; only packages without barcodes
                // fall through and become rows holding just Pack_ columns.
                continue;
            }

            Dictionary<string, object> newPack = new Dictionary<string, object>();
            foreach (var oldKV in pack)
            {
                newPack.Add("Pack_" + oldKV.Key, oldKV.Value);
            }
            barDicList.Add(newPack);
        }

        var newData = ExportAssemblyHelper.ExportConvertToDynamicClassList(barDicList, "NewClass", configs);

        IExporter exporter = new ExcelExporter();
        // With no rows there is no first element to read the generated type from, so a throwaway
        // list with one empty dictionary is converted just to obtain that type.
        var genericType = (barDicList.Count > 0 ? newData : ExportAssemblyHelper.ExportConvertToDynamicClassList(new List<Dictionary<string, object>> { new Dictionary<string, object>() }, "NewClass", configs))[0].GetType();
        var castMethod = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(genericType);
        var toListMethod = typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(genericType);
        // Cast<T> followed by ToList<T> yields a List of the generated type, which is the argument
        // the generic exporter method expects.
        var castObject = castMethod.Invoke(null, new[] { newData });
        var castListObject = toListMethod.Invoke(null, new[] { castObject });
        // 调用导出方法
        var methodInfo = typeof(ExcelExporter).GetMethods().First(u =>
            u.Name == "ExportAsByteArray" && u.ContainsGenericParameters && u.GetParameters().Length == 1
                                          && u.GetParameters()[0].ParameterType.IsGenericType);
        var genericMethodInfo = methodInfo.MakeGenericMethod(genericType);
        var task = genericMethodInfo.Invoke(exporter, new[] { castListObject });
        // Reading Result waits for the export task to finish and returns the workbook bytes.
        var result = task.GetPropertyValue<byte[]>( "Result");

        // File name is exportName, an underscore and the local time formatted as yyyyMMddHHmmss.
        var filename = $"{exportName}_{DateTime.Now:yyyyMMddHHmmss}.xlsx";
        var fileContentResult = new FileContentResult(result,
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            { FileDownloadName = filename };
        return await Task.FromResult(fileContentResult);
    }
}
