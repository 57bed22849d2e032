/*
 * Handles a scan of a container number for the summary stock count bill by counting every barcode
 * in that container at once. Operation looks up the container, loads its barcodes through
 * BdContainerService and checks them against the cached bill data. It gives each barcode a
 * warehouse by the same rule as a single barcode scan, tags it with the container id and passes
 * all of them to the model's MatchingBarcode. VerifyBarcode can pause the scan with a P888
 * confirmation when the container's warehouse is not on the count bill. The first barcode is then
 * queued in WaitingConfirmBarcodes, so a repeat scan of the same container goes through.
 */
using Lanvirex.Application.Service.Contract;
using Microsoft.Extensions.DependencyInjection;
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Proj.PdaSummaryStkStock.Scan;

/// <summary>
/// 盘点扫描
/// </summary>
public class PdaSummaryStkStockPackageOperation : PdaLocalBillScanBarcodeOperationBase
{
    public PdaSummaryStkStockPackageOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    private SqlSugarRepository<BarBarcode> Rep => _serviceProvider.GetService<SqlSugarRepository<BarBarcode>>();

    protected PdaDataCacheService DataCacheService => _serviceProvider.GetService<PdaDataCacheService>();

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // The trimmed text must equal a container Number; with no match the method returns without
        // setting IsResult, so this operation does not claim the scan.
        var package = Rep.Change<BdContainer>().AsQueryable().First(r => r.Number == args.BarcodeString.Trim());
        if (package == null)
            return;
        var service = _serviceProvider.GetService<BdContainerService>();
        var barcodes = service.GetForBarcodeAsync(package.Number).Result.Barcodes;
        // A container that holds no barcodes is rejected.
        if (barcodes.Count == 0)
            throw Oops.Bah($"[{package.Number}]箱没有条码");
        var pdaData = (PdaSummaryStkStockData)DataCacheService.GetBillData(args.Key, args.TranId);
        var pdaModel = (PdaSummaryStkStockModel)DataCacheService.GetPdaModel(args.Key);
        var input = (PdaSummaryStkStockScanBarcodeInput)args.Properties["ScanBarcodeType"];
        // A false result means a P888 confirmation has already been written to the response.
        if (!VerifyBarcode(pdaData, pdaModel, input, package, barcodes))
        {
            args.IsResult = true;
            return;
        }
        // All barcodes are prepared before any is matched, so a missing warehouse throws while the
        // bill is still unchanged.
        var pdaBarcodes = new List<PdaLocalBillBarcode>();
        barcodes.ForEach(b =>
        {
            var pdaBarcode = new PdaLocalBillBarcode(b, b.Qty, null);
            // WhAreaId.ToString() is "" for a null id and "0" for zero, so both cases count as no
            // warehouse on the barcode.
            if (input.FirstStockType == PdaStkStockType.统一仓库)
            {
                //条码仓库为空时需要赋值
                if (string.IsNullOrEmpty(b.WhAreaId.ToString() ?? "") || b.WhAreaId.ToString() == "0")
                {
                    //可能过滤空值
                    if (pdaData.StockInfo == null)
                        throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                    if (string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                        throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                    pdaBarcode.SetStockInfo(pdaData.StockInfo);
                }
            }
            else
            {
                //可能过滤空值
                if (pdaData.StockInfo == null)
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                if (string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                pdaBarcode.SetStockInfo(pdaData.StockInfo);
            }

            //箱Id
            pdaBarcode.ContainerId = package.Id;
            pdaBarcodes.Add(pdaBarcode);
        });
        //进行单据扫描(明细缓存新增)
        try
        {
            // Each barcode of the container is matched in turn under the request's TranId.
            pdaBarcodes.ForEach(r =>
            {
                pdaModel.MatchingBarcode(args.TranId, r);
            });
        }
        catch (Exception)
        {
            // On failure, barcodes from this container already added to the bill are found by
            // ContainerId, and the detail of the first one is deleted through
            // DeleteDataDeleteBarcode before the error is rethrown.
            var barDatas = pdaData.Barcodes.Where(r => r.ContainerId == package.Id).ToList();
            if (barDatas.Count > 0)
                pdaModel.DeleteDataDeleteBarcode(args.TranId, barDatas[0].DetailId);
            throw;
        }
        args.IsResult = true;
    }

    /// <summary>
    /// 验证标签
    /// </summary>
    /// <param name="pdaData"></param>
    /// <param name="pdaModel"></param>
    /// <param name="input"></param>
    /// <param name="barcode"></param>
    /// <returns></returns>
    private bool VerifyBarcode(PdaSummaryStkStockData pdaData, PdaSummaryStkStockModel pdaModel, PdaSummaryStkStockScanBarcodeInput input, BdContainer package, List<BdBarcode> barcodes)
    {
        //统一仓库 -->单据上有盘点仓库和盘点仓位，需要扫描的标签如果有仓库和仓位时效验，扫描的仓库必须是盘点单上存在的仓库（根据标签获取区域下的所有仓位，然后判断区域上的仓库是否再盘点单仓库，也可以校验仓位）
        var flag = true;
        // Each barcode needs a selected count bill and must not already be in the cached bill
        // data. It must also have no StkStockCountBarcodeLog row for this count's Id.
        barcodes.ForEach(barcode =>
        {
            if (pdaData.StkStockCount == null)
                throw Oops.Bah(L.Text["请先选择盘点单"]);
            if (pdaData.Barcodes.Any(r => r.Barcode.Id == barcode.Id))
                throw Oops.Bah(L.Text["条码[{0}]已扫描", barcode.Barcode]);
            else if (Rep.Change<StkStockCountBarcodeLog>().AsQueryable().Any(r => r.BarcodeId == barcode.Id && r.StockCountId == pdaData.StkStockCount.Id))
                throw Oops.Bah(L.Text["条码[{0}]已在其它盘点扫描", barcode.Barcode]);
        });

        //校验仓库是否和已经存在的一致
        var barStock = pdaData.StkStockCountEntries.Select(f => f.Entry.WhAreaId.ToString() ?? "").ToList().Distinct();
        // Only the first barcode's warehouse is compared, as a string, with the distinct warehouse
        // ids of the count entries. Example: entries on 101 and 102 and a container on 205 give a
        // mismatch, so the barcode is queued for this TranId and P888 is returned. A second scan
        // of the container finds the queued entry and skips the prompt.
        if (!barStock.Contains(barcodes[0].WhAreaId.ToString() ?? "") && !pdaData.WaitingConfirmBarcodes.Any(a => a.TranId == pdaData.TranId && a.Barcode.Id == barcodes[0].Id))
        {
            //需要提示条码的库存与当前判断的库存不一致
            pdaData.WaitingConfirmBarcodes.Add(new WaitingConfirmBarcode() { TranId = pdaData.TranId, Barcode = barcodes[0] });
            var result = new PdaExtrasRestfulResult<BarBarcode>()
            {
                Code = (int)PdaRestfulCode.P888,
                Message = L.Text["条码仓库与当前判断仓库不一致，是否确认扫描?"],
                Data = null,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            UnifyContext.Fill(result);
            flag = false;
        }
        return flag;
    }
}
