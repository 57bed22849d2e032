/*
 * Exposes API endpoints over packages (BarPackage) and the barcodes nested in them (BarBarcode),
 * in two parts: paged searches and a push or cancel of a whole shipment to an external board
 * through ProjAlnedorApiService. The search methods build a SqlSugar query with optional filters,
 * then apply the caller's sort and paging. BarcodePush and unBarcodePush first look the scanned
 * package up through BarPackageService and use its Asn value to widen the action to every package
 * that carries the same Asn. They send the request, and only after it returns do they write the
 * new IsSendAsn state back to all of those packages.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Application.Service.Proj;
using Lanvirex.Application.Service.Proj.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Proj;

/// <summary>
/// 四层包装集成服务 🧩
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjBarPackage", Order = 100)]
public partial class ProjBarBarcodeService : LanvirexBaseService<BarPackage, ProjBarPackageInput, BarPackage>, IDynamicApiController, ITransient
{
    /// <summary>
    /// These repositories and the accessor are resolved from ServiceProvider again on every access
    /// rather than injected once in the constructor.
    /// </summary>
    protected SqlSugarRepository<SysUser> UserRep => Furion.App.GetService<SqlSugarRepository<SysUser>>(ServiceProvider);
    protected SqlSugarRepository<SysTenant> TenantRep => Furion.App.GetService<SqlSugarRepository<SysTenant>>(ServiceProvider);
    protected IHttpContextAccessor HttpContextAccessor => Furion.App.GetService<IHttpContextAccessor>(ServiceProvider);

    public ProjBarBarcodeService(
        IServiceProvider serviceProvider,
        SqlSugarRepository<BarPackage> rep) : base(serviceProvider, rep)
    {
    }
    
    /// <summary>
    /// Each filter applies only when its input is set: the customer short name must match exactly,
    /// the package barcode is a substring match, and both creation-time bounds are inclusive.
    /// OrderBuilder applies the input's sort before paging.
    /// </summary>
    public override async Task<SqlSugarPagedList<BarPackage>> PageAsync(ProjBarPackageInput input)
    {
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustShortName), u => u.FCustShortName == input.CustShortName)
            .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), u => u.PackageBarcode.Contains(input.PackageBarcode))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }
    
    /// <summary>
    /// 获取72345条码的托数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<SqlSugarPagedList<BarPackage>> PageThreeInOneAsync(ProjThreeInOneBarPackageInput input)
    {
        // The filters combine with AND, so CustShortName (exact match) and FCustShortName
        // (substring) can both narrow the same query. The batch and material-barcode filters keep
        // a package only if at least one child barcode that is not Removed matches, checked with
        // an EXISTS-style subquery per package.
        var query = Rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustShortName), u => u.FCustShortName == input.CustShortName)
            .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), u => u.PackageBarcode.Contains(input.PackageBarcode))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), u => u.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), u => u.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.FBillNo), u => u.FBillNo.Contains(input.FBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.FCustShortName), u => u.FCustShortName.Contains(input.FCustShortName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), u => SqlFunc.Subqueryable<BarBarcode>()
                .Where(b => b.ParentPackageId == u.Id && b.Status != BarcodeStatus.Removed && b.BatchNo.Contains(input.BatchNo)).Any())
            .WhereIF(!string.IsNullOrEmpty(input.MaterialBarcode), u => SqlFunc.Subqueryable<BarBarcode>()
                .Where(b => b.ParentPackageId == u.Id && b.Status != BarcodeStatus.Removed && b.Barcode.Contains(input.MaterialBarcode)).Any());
        return await query
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }
    
    /// <summary>
    /// 获取标签打印内容
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<SqlSugarPagedList<BarPackage>> PageAlnedorAsync(ProjBarPackageInput input)
    {
        // Runs the same filters, ordering and paging as PageAsync.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustShortName), u => u.FCustShortName == input.CustShortName)
            .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), u => u.PackageBarcode.Contains(input.PackageBarcode))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }
    
    /// <summary>
    /// 一层箱查对应二层
    /// </summary>
    /// <param name="id">一层箱Id</param>
    /// <returns></returns>
    [HttpGet("getFirSubPackages")]
    public async Task<List<BarBarcodeWithPackageDto>> getFirSubPackages(long id)
    {
        // Lists every barcode whose direct parent is the given package, with no status filter. The
        // joined package is not used in the projection, and PackageBarcode is filled from the
        // barcode's own Ex3 field.
        return await Rep.Change<BarBarcode>().AsQueryable()
            .LeftJoin<BarPackage>((b, a) => a.Id == b.ParentPackageId)
            .Where((b, a) => b.ParentPackageId == id)
            .Select((b, a) => new BarBarcodeWithPackageDto()
            {
                PackageBarcode = b.Ex3,
                Barcode = b.Barcode,
                BarcodeType = b.BarcodeType,
                Status = b.Status,
                MaterialId = b.MaterialId,
                MaterialName = b.MaterialName,
                MaterialNumber = b.MaterialNumber,
                MaterialShortNumber = b.MaterialShortNumber,
                MaterialSpec = b.MaterialSpec,
                BatchNo = b.BatchNo,
                Qty = b.Qty,
                UnitId = b.UnitId,
                UnitName = b.UnitName,
                UnitNumber = b.UnitNumber,
                IsBatchManage = b.IsBatchManage,
                IsSnManage = b.IsSnManage,
                ExpPeriod = b.ExpPeriod,
                ExpiryDate = b.ExpiryDate,
                ProduceDate = b.ProduceDate,
                AuxPropNumber = b.AuxPropNumber,
                AuxPropId = b.AuxPropId,
                AuxPropName = b.AuxPropName,
                StockName = b.StockName,
                StockNumber = b.StockNumber,
                StockLocName = b.StockLocName,
                StockLocNumber = b.StockLocNumber,
                FMapName = b.FMapName,
                FMapNumber = b.FMapNumber,
                FHelpCode = b.FHelpCode,
                NetWeight = b.NetWeight,
                GrossWeight = b.GrossWeight,
                IsOnceInStock = b.IsOnceInStock,
                IsInStock = b.IsInStock,
            })
            .ToListAsync();
    }
    
    /// <summary>
    /// 条码看板推送
    /// </summary>
    /// <param name="packageBarcode"></param>
    /// <returns></returns>
    [HttpPost("barcodePush")]
    public async Task<object> BarcodePush(string packageBarcode)
    {
        // The scanned box is only the entry point; the push covers every package that shares its
        // ASN.
        var barPackageService = Furion.App.GetService<BarPackageService>(ServiceProvider);
        //查询当前三层箱
        var firstPackage = await barPackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput {
            PackageBarcode = packageBarcode
        });
        var asn = firstPackage.Asn;

        // A package without an ASN stops the push before anything is sent or written.
        if (string.IsNullOrEmpty(asn))
        {
            throw Furion.FriendlyException.Oops.Bah("箱[" + packageBarcode + "]没有ASN号, 箱还没有销售出库");
        }

        // 当前三层箱数据
        var packages = await Rep.Change<BarPackage>().AsQueryable().Where(r => r.Asn == asn).ToListAsync();
        // The IDs of all packages on the shipment are used to load their barcodes in one query.
        var packageIds = packages.Select(r => r.Id).ToList();

        // 当前所有条码
        var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => packageIds.Contains(r.ParentPackageId.Value)).ToListAsync();
        // Barcodes are not filtered by status here, so the check passes if any barcode of any
        // package on the shipment exists.
        if (barcodes.Count <= 0)
        {
            throw Furion.FriendlyException.Oops.Bah("箱[" + packageBarcode + "]没有条码");
        }

        List<ProjAlnedorBarcodePushSnInput> snList = [];
        // Adds one SN entry per barcode, labelled with its parent package's barcode as the carton
        // number. Qty is scaled by 1000 and cast to int, which truncates: 1.2345 becomes 1234.
        foreach (BarBarcode? barcode in barcodes)
        {
            BarPackage? package = packages.FirstOrDefault(r => r.Id == barcode.ParentPackageId);
            snList.Add(new()
            {
                CartonNo = package.PackageBarcode,
                SnNo = barcode.Barcode,
                Qty = (int)(barcode.Qty * 1000),
                ItemNumber = barcode.FMapNumber,
                Spec = barcode.MaterialNumber,
                DateCode = barcode.ProduceDate.Value
            });
        }
        List<ProjAlnedorBarcodePushCartonInput> cartonList = [];
        // Adds one carton entry per package that has at least one barcode. Item number, spec and
        // date code come from the first barcode found, and Qty is the sum of the scaled barcode
        // quantities, e.g. 1.5 and 0.25 give 1500 + 250 = 1750.
        foreach (BarPackage? package in packages)
        {
            BarBarcode barcode = barcodes.FirstOrDefault(r => package.Id == r.ParentPackageId);
            if (barcode == null) continue;
            decimal qty = barcodes.Where(r => package.Id == r.ParentPackageId).Sum(r => r.Qty * 1000);
            cartonList.Add(new()
            {
                CartonNo = package.PackageBarcode,
                Qty = (int)qty,
                ItemNumber = barcode.FMapNumber,
                Spec = barcode.MaterialNumber,
                DateCode = barcode.ProduceDate.Value
            });
        }
        // The shipment number sent is the ASN shared by all the packages.
        var input = new ProjAlnedorBarcodePushInput
        {
            ShipmentNum = asn,
            CartonList = cartonList,
            SnList = snList
        };
        // If the request throws, the exception propagates, so the status update below does not run
        // and the packages keep their previous IsSendAsn value.
        var pushDto = await Furion.App.GetService<ProjAlnedorApiService>(ServiceProvider).RequestUrl<object>("barcodePush", input);
        // 标记ASN推送状态为已推送
        packages.ForEach(r => r.IsSendAsn = SyncAlnedorType.ASNPush);
        // Make the updates permanent by saving the modified entity.
        await Rep.Change<BarPackage>().UpdateRangeAsync(packages);
        // Returns the external service's response unchanged.
        return pushDto;
    }
    
    /// <summary>
    /// 条码看板取消推送
    /// </summary>
    /// <param name="packageBarcode"></param>
    /// <returns></returns>
    [HttpPost("unBarcodePush")]
    public async Task<object> unBarcodePush(string packageBarcode)
    {
        // Only the package's ASN is sent, so the cancel applies to the whole shipment on the
        // external side.
        var barPackageService = Furion.App.GetService<BarPackageService>(ServiceProvider);
        //查询当前三层箱
        var package = await barPackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput {
            PackageBarcode = packageBarcode
        });

        // 当前所有条码
        var barcodes = await barPackageService.QueryPackageBarcode(packageBarcode);
        // The barcode check runs before the ASN check, so a box with neither reports the missing
        // barcodes first. Only barcodes under this one package are queried.
        if (barcodes.Count <= 0)
        {
            throw Furion.FriendlyException.Oops.Bah("箱[" + packageBarcode + "]没有条码");
        }

        if (string.IsNullOrEmpty(package.Asn))
        {
            throw Furion.FriendlyException.Oops.Bah("箱[" + packageBarcode + "]没有ASN号, 箱还没有销售出库");
        }
        // Unlike the push, only the ASN is sent; no carton or SN lists are built.
        var input = new ProjAlnedorUnBarcodePushInput
        {
            ShipmentNum = package.Asn
        };
        var pushDto = await Furion.App.GetService<ProjAlnedorApiService>(ServiceProvider).RequestUrl<object>("unBarcodePush", input);
        // 标记ASN推送状态为已取消
        List<BarPackage> packages = await Rep.Change<BarPackage>().AsQueryable().Where(r => r.Asn == package.Asn).ToListAsync();
        // The packages are reloaded by ASN after the request succeeds and marked Cancel, which
        // mirrors the ASNPush mark that BarcodePush writes.
        packages.ForEach(r => r.IsSendAsn = SyncAlnedorType.Cancel);
        // Make the updates permanent by saving the modified entity.
        await Rep.Change<BarPackage>().UpdateRangeAsync(packages);
        return pushDto;
    }
}
