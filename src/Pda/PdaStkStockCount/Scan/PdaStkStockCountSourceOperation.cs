/*
 * A scanned stock-count bill number in New status selects that bill into the session, but only
 * when the session's model is a stock-count model.
 */
using Furion;

using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Scan;

/// <summary>
/// 盘点单扫描
/// </summary>
public class PdaStkStockCountSourceOperation(IServiceProvider serviceProvider) : PdaLocalBillScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        var rep = App.GetService<SqlSugarRepository<StkStockCount>>(this._serviceProvider);
        var bill = rep.GetFirst(r => r.BillNo == args.BarcodeString && r.StockCountStatus == StockCountStatus.New);
        if (bill == null)
        {
            return;
        }

        var dataCacheService = App.GetService<PdaDataCacheService>(this._serviceProvider);

        if (dataCacheService.GetPdaModel(args.Key) is not PdaStkStockCountModel pdaModel)
        {
            return;
        }
        // Loading is blocked on synchronously. The session data is read only afterwards, so it
        // reflects the selected bill. IsResult is set only if a count ended up selected.
        pdaModel.SelectLookupDataSourceInfo(args.TranId, bill.Id.ToString()).GetAwaiter().GetResult();

        if (dataCacheService.GetBillData(args.Key, args.TranId) is not PdaStkStockCountData pdaData)
        {
            return;
        }

        if (pdaData.StkStockCount == null)
        {
            return;
        }
        args.IsResult = true;
    }
}
