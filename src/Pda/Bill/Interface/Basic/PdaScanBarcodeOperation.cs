/*
 * Default scan step. It finds the non-deleted barcode that matches the scanned text and adds it to
 * the cached bill through the model's ScanBarcode. A split barcode on a model with
 * IsDeductShowModifyQty gets a P101 reply that carries the barcode instead, and is only added when
 * the scan comes back with IsRepeat set.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 扫描条码(单据模型的默认扫码业务): 条码加入单据并匹配明细; 分盘条码须确认数量时先返回 P101
/// </summary>
public class PdaScanBarcodeOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var barcode = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).GetFirst(r => r.Barcode == args.BarcodeString && !r.IsDelete);
        if (barcode == null) return;
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var model = cacheService.GetPdaBillModel(cacheService.GetBillData(args.TranId).BillModelKey);
        // This is set before the split check, so the P101 reply also counts as handled.
        args.IsResult = true;
        if (barcode.BarcodeType == BarcodeType.分盘 && model is PdaBillModelBase { IsDeductShowModifyQty: true } && !args.IsRepeat)
        {
            UnifyContext.Fill(new PdaExtrasRestfulResult<BarBarcode>
            {
                Code = (int)PdaRestfulCode.P101, Data = barcode, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });
            return;
        }

        model.ScanBarcode(args.TranId, barcode);
        args.Barcodes?.Add(barcode);
    }
}
