/*
 * Handles one barcode scan on a task bill. The scanned text is resolved to a barcode record, and
 * the barcode sync service can replace or supply that record. A barcode already in the cached bill
 * is rejected; otherwise it goes to the cached PDA model and is recorded in the scan arguments.
 * Both the bill data and the model come from PdaDataCacheService, the model through the bill's
 * ModelKey.
 */
using Lanvirex.Core.Extension;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Scan.Proj;

/// <summary>
/// 任务单(StkTask)扫描条码: 条码号为 ';' 前的部分, 作废的条码不扫; 找不到时经外部系统同步条码; 重复扫描报错
/// </summary>
public class ProjPdaLocalBillTaskBarcodeOperation : PdaScanBarcodeOperationBase
{
    public ProjPdaLocalBillTaskBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // Example: "A100;3" yields "A100". A null string becomes empty, and the scan is dropped.
        var barStr = (args.BarcodeString ?? "").Split(';')[0];
        if (string.IsNullOrEmpty(barStr)) return;
        var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
        var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);
        var barcode = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider).AsQueryable().IncludeNavCol()
            .First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Void);
        barcode = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider).SyncBarcode(args, barcode);
        // When the sync step gives back no barcode, the scan ends with no result and no error.
        if (barcode == null) return;
        if (billData.BarcodeList.Exists(b => b.Barcode.Id == barcode.Id))
        {
            throw Oops.Bah(PdaErrorCode.Pda1015, barcode.Barcode);
        }

        var model = (IPdaLocalBillModel)cacheService.GetPdaModel(billData.ModelKey);
        model.ScanBarcode(args.TranId, barcode);
        args.Barcodes.Add(barcode);
        args.IsResult = true;
    }
}
