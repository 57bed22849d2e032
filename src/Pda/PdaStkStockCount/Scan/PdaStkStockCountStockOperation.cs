/*
 * A scanned location number sets the session's default area and location, which barcode and
 * container scans use when they need one.
 */
using Furion;
using Furion.FriendlyException;

using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;

using SqlSugar;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Scan;

/// <summary>
/// 盘点库区库位设置
/// </summary>
public class PdaStkStockCountStockOperation(IServiceProvider serviceProvider) : PdaLocalBillScanBarcodeOperationBase(serviceProvider)
{
    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        var dataCacheService = App.GetService<PdaDataCacheService>(this._serviceProvider);

        var pdaRmaData = dataCacheService.GetBillData(args.Key, args.TranId) as PdaStkStockCountData;

        var rep = App.GetService<SqlSugarRepository<BdWhLoc>>(this._serviceProvider);
        var locs = rep.AsQueryable().LeftJoin<BdWhArea>((bl, bs) => bl.WhAreaId == bs.Id).
                     Where((bl, bs) => bl.Number == args.BarcodeString && bl.IsForbid == false).ToList();
        // Location numbers are matched among locations that are not forbidden. More than one hit
        // is ambiguous and throws; no hit leaves IsResult unset.
        if (locs.Count > 1)
        {
            throw Oops.Bah(L.Text["找到多个仓位编码: {0}", args.BarcodeString]);
        }
        else if (locs.Count < 1)
        {
            return;
        }
        var loc = locs[0];

        // The area is read again by id, and a location whose area is not found leaves the scan
        // unhandled.
        var wh = rep.Change<BdWhArea>().GetFirst(r => r.Id == loc.WhAreaId);
        if (wh == null)
        {
            return;
        }

        // Ids are stored as strings because the barcode scans test WhAreaId with
        // string.IsNullOrEmpty to decide whether a stock has been chosen.
        pdaRmaData.StockInfo = new PdaLocalBillStockInfo
        {
            WhAreaId = wh.Id + "",
            WhAreaNumber = wh.Number,
            WhAreaName = wh.Name,

            WhLocId = loc.Id + "",
            WhLocNumber = loc.Number,
            WhLocName = loc.Name,
            Properties = null
        };

        args.IsResult = true;
    }
}
