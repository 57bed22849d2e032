/*
 * Scan step for inspection bills. It adds the non-deleted barcode through the model's ScanBarcode,
 * then marks the whole scanned quantity as qualified.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 检验单扫描条码: 条码数量默认全部合格(合格数量可再修改)
/// </summary>
public class PdaScanBarcodeInspectOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var barcode = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).GetFirst(r => r.Barcode == args.BarcodeString && !r.IsDelete);
        if (barcode == null) return;
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var billData = cacheService.GetBillData(args.TranId);
        cacheService.GetPdaBillModel(billData.BillModelKey).ScanBarcode(args.TranId, barcode);
        // Takes the last bill entry with this barcode id, and Last throws if there is none.
        // ScanQty 12 gives QualifiedQty 12 and UnqualifiedQty 0.
        var pdaBarcode = billData.BarcodeList.Last(r => r.Barcode.Id == barcode.Id);
        pdaBarcode.CalcBarcode["QualifiedQty"] = pdaBarcode.CalcBarcode.ScanQty;
        pdaBarcode.CalcBarcode["UnqualifiedQty"] = 0m;
        args.Barcodes?.Add(barcode);
        args.IsResult = true;
    }
}
