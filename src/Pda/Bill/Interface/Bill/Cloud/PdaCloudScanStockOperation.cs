/*
 * Sets the current stock from the scanned code through the model's ScanStock with the
 * BD_StockStockLoc and BD_STOCK keys, and reports its result in IsResult.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 扫描 K3Cloud 仓库(仓库编码或 仓库编码_仓位编码): 设为当前仓库; 还没有组织时不查仓库(仓库按组织查), 扫描交给其后的操作(如源单单号)
/// </summary>
public class PdaCloudScanStockOperation(IServiceProvider serviceProvider) : PdaScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var cacheService = App.GetService<PdaCacheService>(_serviceProvider);
        var billData = cacheService.GetBillData(args.TranId);
        // Interpolation turns a null OrgId into an empty string, so both null and empty return
        // without setting IsResult.
        if (string.IsNullOrEmpty($"{billData.ScanHead["OrgId"]}")) return;
        var model = (PdaBillModelBase)cacheService.GetPdaBillModel(billData.BillModelKey);
        args.IsResult = model.ScanStock(args.TranId, args.BarcodeString, "BD_StockStockLoc", "BD_STOCK");
    }
}
