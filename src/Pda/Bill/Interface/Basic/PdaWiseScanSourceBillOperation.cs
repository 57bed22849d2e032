/*
 * Treats the scanned text as a source bill number and selects it on the current bill's model.
 * IsResult takes SelectSourceBill's return, and the cast needs the cached model to derive from
 * PdaBillModelBase.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 扫描 K3Wise 源单单号: 选择该源单
/// </summary>
public class PdaWiseScanSourceBillOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var model = (PdaBillModelBase)cacheService.GetPdaBillModel(cacheService.GetBillData(args.TranId).BillModelKey);
        args.IsResult = model.SelectSourceBill(args.TranId, args.BarcodeString, false);
    }
}
