/*
 * Handles one barcode scan on a locally built PDA bill. It loads the barcode with its navigation
 * collections and rejects one already in the cached bill data. It then hands the barcode to the
 * bill model found through the model key stored in that data.
 */
using Lanvirex.Core.Extension;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 本地单据扫描条码: 按条码号找到条码(BdBarcode), 重复扫描时报错, 交给单据模型匹配明细
/// </summary>
public class PdaLocalBillScanBarcodeOperation : PdaLocalBillScanBarcodeOperationBase
{
    public PdaLocalBillScanBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // A blank string or an unknown barcode returns quietly without setting IsResult.
        if (string.IsNullOrEmpty(args.BarcodeString)) return;
        var barcode = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider).AsQueryable().IncludeNavCol()
            .First(r => r.Barcode == args.BarcodeString);
        if (barcode == null) return;

        var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
        var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);
        // Duplicates are found by barcode Id among the barcodes already held in the cached bill
        // data.
        if (billData.BarcodeList.Exists(b => b.Barcode.Id == barcode.Id))
        {
            throw Oops.Bah(PdaErrorCode.Pda1015, barcode.Barcode);
        }

        var model = (IPdaLocalBillModel)cacheService.GetPdaModel(billData.ModelKey);
        // A quantity is passed only on a repeat scan whose Ext holds "qty"; otherwise the model
        // receives null.
        decimal? qty = args.IsRepeat && args.Ext?.ContainsKey("qty") == true ? Convert.ToDecimal(args.Ext["qty"]) : null;
        model.ScanBarcode(args.TranId, barcode, qty);
        args.Barcodes.Add(barcode);
        args.IsResult = true;
    }
}
