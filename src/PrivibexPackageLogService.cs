/*
 * Serves a paged list of package barcodes whose parent package has a verify barcode, exposed as a
 * dynamic API controller. PageAsync self-joins the package table from each child row to its parent
 * row and optionally filters children by a barcode substring. It returns the parent's id and
 * barcodes alongside the child's own barcode. Paging and sort options come from the shared page
 * input.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    /// <summary>
    /// Carries a single barcode, and validation rejects the request with the attribute's message
    /// when that barcode is missing.
    /// </summary>
    public class RawMaterialServiceGetBarcodeInfoInput
    {
        [Required(ErrorMessage = "条码不能为空")]
        public string Barcode { get; set; }
    }

    public class PrivibexPackageLogInput : BasePageInput
    {
        public string PackageBarcode { get; set; }
    }

    public class PrivibexPackageLogOutput
    {
        public long Id { get; set; }

        public string PackageBarcode { get; set; }

        public string Packageverifybarcode { get; set; }

        public string Packagebarcode1 { get; set; }

        public string Packagebarcode2 { get; set; }

        public string Packagebarcode3 { get; set; }

        public string Packagebarcode4 { get; set; }
    }

    [ApiDescriptionSettings("默认业务分组", Name = "PrivibexPackageLog", Order = 100)]
    public class PrivibexPackageLogService : LanvirexBaseService<BarPackage, PrivibexPackageLogInput, PrivibexPackageLogOutput>, IDynamicApiController
    {
        public PrivibexPackageLogService(IServiceProvider serviceProvider, SqlSugarRepository<BarPackage> rep) : base(serviceProvider, rep)
        {

        }
        public async override Task<SqlSugarPagedList<PrivibexPackageLogOutput>> PageAsync(PrivibexPackageLogInput input)
        {
            // Requiring a non-null parent verify barcode drops children without a parent, so the
            // left join behaves as an inner join. Id is the parent's, so children of one parent
            // share an Id. OrderBuilder receives the child alias prefix.
            return await Rep.AsQueryable()
                .LeftJoin<BarPackage>((t1, t2) => t1.ParentPackageId == t2.Id)
                .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), (t1, t2) => t1.PackageBarcode.Contains(input.PackageBarcode))
                .Where((t1, t2) => t2.PackageVerifyBarcode != null)
                .Select((t1, t2) => new PrivibexPackageLogOutput { Id = t2.Id, Packageverifybarcode = t2.PackageVerifyBarcode, Packagebarcode1 = t2.PackageBarcode1, Packagebarcode2 = t2.PackageBarcode2, Packagebarcode3 = t2.PackageBarcode3, Packagebarcode4 = t2.PackageBarcode4, PackageBarcode = t1.PackageBarcode })
                .OrderBuilder(input, "t1.", "", true)
                .ToPagedListAsync(input.Page, input.PageSize);
        }
    }
}
