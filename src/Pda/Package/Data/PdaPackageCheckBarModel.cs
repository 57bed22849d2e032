/*
 * Drives a scanner session that fills an existing package with item barcodes, keeping state in
 * per-transaction data from GetPdaData. The first scan must be a package barcode; it sets the
 * package and preloads its unsubmitted, undeleted barcodes. Later scans are validated and
 * appended, DeleteBarcode removes one, and each change calls RefreshShow. Submit rechecks stock,
 * requires an exact quantity match, binds the barcodes and drops the cached session.
 */
using Lanvirex.Application.Pda.Proj;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Package.Data;

public class PdaPackageCheckBarModel: PdaPackageModel
{
    public override string Key => "PackageCheckBar";
    public PdaPackageCheckBarModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The base class fills the display first, then the package's material and quantity are added;
    /// Package is read, so a package must already have been scanned.
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        var pdaPackageData = GetPdaData(tranId);
        var pdaPackageDataShow = GetPdaShow(tranId);
        pdaPackageDataShow.Properties["物料编码"] = pdaPackageData.Package.MaterialNumber;
        pdaPackageDataShow.Properties["物料名称"] = pdaPackageData.Package.MaterialName;
        pdaPackageDataShow.Properties["箱数量"] = pdaPackageData.Package.Qty;
    }

    public override async Task ScanBarcode(long tranId, string barcode)
    {
        // Package Qty is divided by this factor before comparing it with barcode quantities, so a
        // package Qty of 24000 allows barcodes summing to at most 24.
        var convertRate = 1000;
        var pdaPackageData = GetPdaData(tranId);
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        var barcodeService = App.GetService<BarBarcodeService>(ServiceProvider);
        var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        if (pdaPackageData.Package == null)
        {
            var package = await packageService.GetPackageByPackageBarcode(
                new GetPackageByPackageBarcodeInput() {PackageBarcode = barcode});
            if (package == null)
                throw Oops.Bah(ErrorCodes.BarPackageErrorCode.PACKAGE_1005,barcode);
            pdaPackageData.Package = package;
            // Barcodes already linked to this package but not submitted are preloaded, so they
            // count toward the quantity and are rebound on Submit.
            var pkgBarcodeList = await barcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status!=BarcodeStatus.Submit &&  r.IsDelete ==false);
            foreach (var b in pkgBarcodeList)
            {
                pdaPackageData.Barcodes.Add(b);
            }
        }
        else
        {
            // Checks run in a fixed order and the first failure throws, leaving the list
            // unchanged.
            var nextBarcode = await barcodeService.GetBarcodeAsync(barcode);
            if (nextBarcode == null)
            {
                throw Oops.Bah($"没有找到条码[{barcode}]!联系事业部总监处理");
            }

            // 检查是否重复扫码
            var existsBarcode = pdaPackageData.Barcodes.Exists(r => r.Id == nextBarcode.Id);
            if (existsBarcode)
            {
                throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1006);
            }

            // 检查条码是否在库
            if (!nextBarcode.IsInStock)
            {
                throw Oops.Bah($"条码[{nextBarcode.Barcode}]不在库");
            }

            // 检查条码通过性
            await App.GetService<ProjHelperService>(ServiceProvider).CheckPass(nextBarcode);

            // 已经存在其他箱码
            if (nextBarcode.ParentPackageId is > 0)
            {
                var o = await packageService.GetAsync(new IdInput()
                {
                    Id = nextBarcode.ParentPackageId
                });
                throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1007, o.PackageBarcode);
            }

            if (nextBarcode.MaterialId != pdaPackageData.Package.MaterialId)
            {
                throw Oops.Bah($"条码物料为[{nextBarcode.MaterialNumber}],与箱码物料[{pdaPackageData.Package.MaterialNumber}]不一致,请检查");
            }
            
            // 检查数量
            var sumQty = pdaPackageData.Barcodes.Sum(r => r.Qty) + nextBarcode.Qty;
            // Example: with a limit of 24 and barcodes of 10 and 14 listed, another barcode of 1
            // gives 25 and is rejected; reaching exactly 24 is allowed.
            if (sumQty > pdaPackageData.Package.Qty/convertRate)
            {
                throw Oops.Bah($"箱码数量为[{pdaPackageData.Package.Qty/convertRate:f2}]K,条码总数量为[{sumQty}],请检查");
            }

            pdaPackageData.Barcodes.Add(nextBarcode);
        }
        RefreshShow(tranId);
    }

    /// <summary>
    /// Only the session list changes; the database is untouched until Submit.
    /// </summary>
    public override void DeleteBarcode(long tranId, long barcodeId)
    {
        var pdaPackageData = GetPdaData(tranId);
        var barcode = pdaPackageData.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
        if (barcode == null)
        {
            throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1008);
        }

        pdaPackageData.Barcodes.Remove(barcode);
        RefreshShow(tranId);
    }

    public override async Task Submit(long tranId)
    {
        var convertRate = 1000;
        var pdaPackageData = GetPdaData(tranId);
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        
        var barcodeRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        var barcodeIds = pdaPackageData.Barcodes.Select(r => r.Id).ToList();
        // Barcodes are reloaded because their stock state may have changed since scanning; the
        // first one out of stock aborts before anything is bound.
        var dbBarcodes = await barcodeRep.GetListAsync(r => barcodeIds.Contains(r.Id));
        dbBarcodes.ForEach((r) =>
        {
            if (!r.IsInStock)
            {
                throw Oops.Bah($"条码[{r.Barcode}]不在库");
            }
        });
        var sumQty = pdaPackageData.Barcodes.Sum(r => r.Qty);
        // Unlike scanning, the total must equal the limit exactly, so a partly filled package
        // cannot be submitted.
        if (sumQty != pdaPackageData.Package.Qty / convertRate)
        {
            throw Oops.Bah($"箱码数量为[{pdaPackageData.Package.Qty/convertRate:f2}]K,条码总数量为[{sumQty}],请检查");
        }
        await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput()
        {
            BarcodeIds = pdaPackageData.Barcodes.Select(r => r.Id).ToList(),
            PackageId = pdaPackageData.Package.Id,
        });
        // The session is cleared only after binding succeeds, so a failed submit keeps the scans.
        DataCacheService.DelBillData(tranId);
    }
}
