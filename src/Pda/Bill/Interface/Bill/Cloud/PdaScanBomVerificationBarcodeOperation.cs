/*
 * Scan step for material verification. It adds the non-deleted barcode through the model's
 * ScanBarcode and reports it as handled, while unknown barcodes leave IsResult unset. Unlike the
 * default step, it has no P101 quantity check.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 物料核对扫描条码: 条码须匹配核对单据的物料
/// </summary>
public class PdaScanBomVerificationBarcodeOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var barcode = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).GetFirst(r => r.Barcode == args.BarcodeString && !r.IsDelete);
        if (barcode == null) return;
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        cacheService.GetPdaBillModel(cacheService.GetBillData(args.TranId).BillModelKey).ScanBarcode(args.TranId, barcode);
        args.Barcodes?.Add(barcode);
        args.IsResult = true;
    }
}
