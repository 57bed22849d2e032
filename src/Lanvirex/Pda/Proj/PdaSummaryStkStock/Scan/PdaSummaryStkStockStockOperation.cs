/*
 * Handles a scanned location code on a stock-count bill. It finds the one enabled warehouse
 * location whose number equals the scanned string, loads that location's warehouse area, and
 * writes both into the bill's cached data as the current stock info. No match, or a missing area,
 * returns without changing the data or IsResult. More than one match throws.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Furion;
using Furion.FriendlyException;

using Furion.Localization;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proj.PdaSummaryStkStock;
using Lanvirex.Application.Pda.Proxy;
using SqlSugar;

namespace Lanvirex.Pda.Proj.PdaSummaryStkStock.Scan;

///<summary>
///扫码操作--盘点单-扫仓位码
///</summary>
public class PdaSummaryStkStockStockOperation : PdaLocalBillScanBarcodeOperationBase{
	///<summary>
	///初始化
	///</summary>
	public PdaSummaryStkStockStockOperation(IServiceProvider serviceProvider) : base(serviceProvider) { }

	///<summary>
	///操作
	///</summary>
	public override void Operation(PdaLocalBillScanBarcodeArgs args)
	{
        // 从缓存中获取单据数据
        var cacheService = App.GetService<PdaDataCacheService>(_serviceProvider);
        // The bill data is looked up by both args.Key and args.TranId, and StockInfo below is
        // assigned onto this cached object.
        var data = cacheService.GetBillData(args.Key, args.TranId) as PdaSummaryStkStockData;

        // 查询仓位
        var stockRep = App.GetService<SqlSugarRepository<BdWhLoc>>(_serviceProvider);
        var whAreaLocList = stockRep.AsQueryable()
                .LeftJoin<BdWhArea>((bl, bs) => bl.WhAreaId == bs.Id)
                .Where((bl, bs) => bl.Number == args.BarcodeString && bl.IsForbid == false).ToList();
        // A duplicated location number is an error rather than a silent pick of the first row.
        if(whAreaLocList.Count > 1)
            throw Oops.Bah(L.Text["找到多个仓位编码: {0}", args.BarcodeString]);
        else if(whAreaLocList.Count < 1)
            return;

		var whAreaLoc = whAreaLocList[0];
		// The area is read again by id because the joined query returns only BdWhLoc rows.
		var whArea = stockRep.Change<BdWhArea>().GetFirst(r => r.Id == whAreaLoc.WhAreaId);
		if(whArea == null)
			return;

        // 设置盘点仓位信息
        data.StockInfo = new PdaLocalBillStockInfo
        {
            Properties = null,
            WhAreaId = whArea.Id.ToString()??"",
            WhAreaNumber = whArea.Number,
            WhAreaName = whArea.Name,
            WhLocId = whAreaLoc.Id.ToString()??"",
            WhLocNumber = whAreaLoc.Number,
            WhLocName = whAreaLoc.Name
        };
        // Set only after StockInfo is filled, so every early return leaves IsResult as it was.
        args.IsResult = true;
    }
}
