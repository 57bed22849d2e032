/*
 * Exports packages chosen by id and narrowed by optional customer, barcode and creation-time
 * filters, together with their barcodes that are not marked Removed. The Excel work is shared with
 * AlnedorExport through PackageBarcodeExport.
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
using Lanvirex.Core.Enum;
using OfficeOpenXml;
using SixLabors.ImageSharp;

namespace Lanvirex.Application.Proj;

public partial class ProjBarBarcodeService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 三合一标签导出
    /// </summary>
    /// <returns></returns>
    [HttpPost("threeInOneExport")]
    public virtual async Task<FileContentResult> ThreeInOneExport(ProjThreeInOneBarPackageInput input)
    {
        // Each WhereIF filter applies only when its input value is given, while the Ids filter
        // always applies, so a package must be in Ids and also pass every supplied filter.
        var packages = await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustShortName), u => u.FCustShortName == input.CustShortName)
            .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), u => u.PackageBarcode.Contains(input.PackageBarcode))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .Where(r => input.Ids.Contains(r.Id))
            .ToListAsync();
        var packageIds = packages.Select(r => r.Id).ToList();
        // Unlike AlnedorExport, barcodes with status Removed are left out, so a package whose
        // barcodes are all removed appears as a package-only row.
        var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => r.Status != BarcodeStatus.Removed
                                                                               && packageIds.Contains(r.ParentPackageId
                                                                                   .Value)).ToListAsync();

        #region 导出Excel

        // Shares the dictionary merge and dynamic export, naming the file with the 三合一装箱 prefix.
        return await PackageBarcodeExport(packages, barcodes, "三合一装箱");

        #endregion
    }
}
