/*
 * Treats a scanned string as a source bill number. It reads the local bill data from the cache,
 * takes the model by the data's ModelKey, and calls that model's GetBillForBillNo synchronously.
 * IsResult records whether a bill came back, and it is only set when the model is a
 * PdaLocalBillModelBillBase of PdaLocalBillShow and PdaLocalBillData.
 */
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Scan.LocalBill;

/// <summary>
/// 本地单据扫描源单号: 按单号选择源单(单据模型的 GetBillForBillNo)
/// </summary>
public class PdaLocalBillScanSourceBillOperation : PdaLocalBillScanBarcodeOperationBase
{
    public PdaLocalBillScanSourceBillOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // An empty scan returns without setting IsResult.
        if (string.IsNullOrEmpty(args.BarcodeString)) return;
        var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
        // Throws if the cached data is not PdaLocalBillData.
        var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);
        // A model with other type arguments is skipped, and IsResult is left unchanged.
        if (cacheService.GetPdaModel(billData.ModelKey) is not PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData> model) return;
        // Blocks on the asynchronous call, because Operation is synchronous.
        var result = model.GetBillForBillNo(new PdaLocalBillGetBillForBillNoInput { TranId = args.TranId, Key = billData.ModelKey, BillNo = args.BarcodeString }).GetAwaiter().GetResult();
        args.IsResult = result != null;
    }
}
