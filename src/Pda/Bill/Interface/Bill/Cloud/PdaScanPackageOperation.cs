/*
 * Scan step for package codes. It fetches the package's barcodes from BarPackageService, blocking
 * on the task, and adds them all to the bill in one ScanBarcodes call. A null or empty list leaves
 * the scan unhandled.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 扫描箱码: 扫描箱内的全部条码
/// </summary>
public class PdaScanPackageOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var barcodes = App.GetService<BarPackageService>(_serviceProvider).QueryPackageBarcodeNotError(args.BarcodeString).Result;
        if (barcodes == null || barcodes.Count == 0) return;
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var model = cacheService.GetPdaBillModel(cacheService.GetBillData(args.TranId).BillModelKey);
        model.ScanBarcodes(args.TranId, barcodes);
        args.Barcodes?.AddRange(barcodes);
        args.IsResult = true;
    }
}
