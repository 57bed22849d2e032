/*
 * Takes a scanned "area;location" string and sets it as the bill's current warehouse area and
 * location. It looks up the area by EsNumber, joined to a location by Number. When the bill's
 * model key is listed in the map, it also filters by area type. On a hit it stores the area and
 * location in the cached bill data's StockInfo and refreshes the model's display. An empty string,
 * a string without exactly two parts, or no matching row returns without setting IsResult.
 */
using Admin.NET.Core;
using Furion;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Scan.Proj
{
    public class ProjPdaScanLocalBillWhAreaOperation : PdaScanBarcodeOperationBase
    {
        /// <summary>
        /// Maps a model key to the only area type allowed for it. Keys not listed here search areas
        /// of every type.
        /// </summary>
        private Dictionary<string, BdWhAreaType> _bdWhAreaTypes = new Dictionary<string, BdWhAreaType>
        {
            {"StkInNotice_StkInStock_SCDD", BdWhAreaType.ProductionInStorage},
            {"StkInNotice_StkInStock", BdWhAreaType.OtherInStorage},
            {"StkInNotice_StkReceive", BdWhAreaType.OtherInStorage},
            {"StkOutNotice_StkOutStock",BdWhAreaType.OtherInStorage},
            {"StkReceive_StkInStock", BdWhAreaType.ProductionInStorage}
        };


        public ProjPdaScanLocalBillWhAreaOperation(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Operation(PdaLocalBillScanBarcodeArgs args)
        {
            if (string.IsNullOrEmpty(args.BarcodeString))
            {
                return;
            }

            var arr = args.BarcodeString.Split(new char[] { ';' });
            // "A01;L03" gives area "A01" and location "L03", while "A01" or "A01;L03;X" is
            // ignored.
            if (arr.Length != 2)
            {
                return;
            }
            var whAreaNumber = arr[0];
            var whLocNumber = arr[1];

            var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
            var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);

            var whRep = App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider);

            // The Where filters on the location number, so a row is only found when a location of
            // that number exists in the area. The area is found by EsNumber, but its Number is
            // what gets stored.
            var whAreaData = whRep.AsQueryable()
                 .LeftJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                 .Where((t1, t2) => t1.EsNumber == whAreaNumber && t2.Number == whLocNumber)
                 .WhereIF(_bdWhAreaTypes.ContainsKey(billData.ModelKey), (t1, t2) => t1.WhAreaType == _bdWhAreaTypes[billData.ModelKey])
                 .Select((t1, t2) => new
                 {
                     WhAreaId = t1.Id,
                     WhAreaNumber = t1.Number,
                     WhAreaName = t1.Name,
                     WhLocId = t2.Id,
                     WhLocNumber = t2.Number,
                     WhLocName = t2.Name
                 }).First();
            if (whAreaData == null)
            {
                return;
            }
            var billModel = cacheService.GetPdaModel(billData.ModelKey);

            // Ids are stored as strings. The source-bill operation later parses WhLocId back with
            // long.Parse.
            billData.StockInfo = new PdaLocalBillStockInfo
            {
                WhAreaId = whAreaData.WhAreaId + "",
                WhAreaNumber = whAreaData.WhAreaNumber,
                WhAreaName = whAreaData.WhAreaName,
                WhLocId = whAreaData.WhLocId + "",
                WhLocNumber = whAreaData.WhLocNumber,
                WhLocName = whAreaData.WhLocName,
            };
            args.IsResult = true;
            // The display is refreshed only after StockInfo is set, so it shows the new location.
            billModel.RefreshShow(args.TranId);
        }
    }
}
