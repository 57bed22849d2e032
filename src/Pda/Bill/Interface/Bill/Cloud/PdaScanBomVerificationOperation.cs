/*
 * Treats the scanned text as the bill to verify against and selects it through SelectLookupData,
 * with SourceInfo as both lookup key and value key. IsResult takes the call's return.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 物料核对扫描目标单据(生产订单号等): 选为源单
/// </summary>
public class PdaScanBomVerificationOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var model = cacheService.GetPdaBillModel(cacheService.GetBillData(args.TranId).BillModelKey);
        args.IsResult = model.SelectLookupData(args.TranId, PdaBillModelBase.SourceInfo, args.BarcodeString, PdaBillModelBase.SourceInfo);
    }
}
