/*
 * Counts every barcode in a scanned container as one batch. Operation loads the container's
 * barcodes through BdContainerService and validates them in VerifyBarcode. It then builds a
 * located PdaLocalBillBarcode for each, tagged with the container id, and matches them into the
 * model one by one. If the first barcode lies outside the count's areas, the container is parked
 * in the waiting-confirm list and the client is asked to confirm; the next scan of that container
 * then passes.
 */
using Furion;
using Furion.FriendlyException;
using Furion.UnifyResult;

using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.PdaStkStockCount.Dto;
using Lanvirex.Application.Service.Pda.Proj.PdaStkStockCycle;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Scan;
public class PdaStkStockCountPackageOperation(IServiceProvider serviceProvider) : PdaLocalBillScanBarcodeOperationBase(serviceProvider)
{
    private SqlSugarRepository<BarBarcode> Rep => App.GetService<SqlSugarRepository<BarBarcode>>(this._serviceProvider);
    protected PdaDataCacheService DataCacheService => App.GetService<PdaDataCacheService>(this._serviceProvider);

    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        // The scanned text is trimmed before the exact number match; when nothing matches,
        // IsResult stays unset.
        var package = Rep.Change<BdContainer>().AsQueryable().First(r => r.Number == args.BarcodeString.Trim());
        if (package == null)
        {
            return;
        }

        var service = App.GetService<BdContainerService>(this._serviceProvider);
        List<BdBarcode> barcodes = service.GetForBarcodeAsync(package.Number).Result.Barcodes;
        // An empty container is rejected, which also ensures barcodes[0] exists in VerifyBarcode.
        if (barcodes.Count == 0)
        {
            throw Oops.Bah(L.Text["[{0}]箱没有条码", package.Number]);
        }

        var pdaData = (PdaStkStockCountData)this.DataCacheService.GetBillData(args.Key, args.TranId);
        var pdaModel = (PdaStkStockCountModel)this.DataCacheService.GetPdaModel(args.Key);

        var input = (PdaStkStockCountScanBarcodeInput)args.Properties["ScanBarcodeType"];

        if (!VerifyBarcode(pdaData, pdaModel, input, package, barcodes))
        {
            args.IsResult = true;
            return;
        }

        List<PdaLocalBillBarcode> pdaBarcodes = [];

        barcodes.ForEach(b =>
        {
            PdaLocalBillBarcode pdaBarcode = new PdaLocalBillBarcode(b, b.Qty);

            if (input.FirstStockType == FirstStockType.SelectFirstStock)
            {
                // WhAreaId + "" is empty only when WhAreaId is null. Unlike the single-barcode
                // path, an area of 0 counts as set here, so the barcode keeps it.
                if ((b.WhAreaId + "") == "")
                {
                    if (pdaData.StockInfo == null || string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                    {
                        throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                    }
                    else
                    {
                        //默认库区库位
                        pdaBarcode.SetStockInfo(pdaData.StockInfo, false);
                    }
                }
            }
            else
            {
                if (pdaData.StockInfo == null || string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId))
                {
                    throw Oops.Bah(L.Text["条码没有仓库,请先选择仓库"]);
                }
                pdaBarcode.SetStockInfo(pdaData.StockInfo, false);
            }
            // The container id lets the catch block below find this batch's barcodes again.
            pdaBarcode.ContainerId = package.Id;
            pdaBarcodes.Add(pdaBarcode);
        });
        // Barcodes are matched one at a time. On failure, the handler looks up the session's
        // barcodes carrying this container id and deletes by the DetailId of the first of them. It
        // then rethrows the original exception.
        try
        {
            pdaBarcodes.ForEach(r =>
            {
                pdaModel.MatchingBarcode(args.TranId, r);
            });
        }
        catch (Exception)
        {
            var delBars = pdaData.Barcodes.Where(r => r.ContainerId == package.Id).ToList();
            if (delBars.Count > 0)
            {
                pdaModel.DeleteDataDeleteBarcode(args.TranId, delBars[0].DetailId);
            }
            throw;
        }

        args.IsResult = true;
    }
    /// <summary>
    /// For each barcode it throws if no count is selected, if the barcode is already in the
    /// session, or if a StkStockCountBarcodeLog row links it to the current count's Id. It returns
    /// false only from the area check below.
    /// </summary>
    private bool VerifyBarcode(PdaStkStockCountData pdaData, PdaStkStockCountModel pdaModel, PdaStkStockCountScanBarcodeInput input, BdContainer package, List<BdBarcode> barcodes)
    {
        bool ret = true;
        barcodes.ForEach(barcode =>
        {
            if (pdaData.StkStockCount == null)
            {
                throw Oops.Bah(L.Text["请先选择盘点单"]);
            }

            if (pdaData.Barcodes.Any(r => r.Barcode.Id == barcode.Id))
            {
                throw Oops.Bah(L.Text["条码[{0}]已扫描", barcode.Barcode]);
            }

            if (Rep.Change<StkStockCountBarcodeLog>().AsQueryable().Any(r => r.BarcodeId == barcode.Id && r.StockCountId == pdaData.StkStockCount.Id))
            {
                throw Oops.Bah(L.Text["条码[{0}]已在其它盘点扫描", barcode.Barcode]);
            }
        });

        //判断条码所在仓区库是否在盘点单库区位范围
        var stockCountAreaLocs = pdaData.StkStockCountEntries.Select(f => $"{f.Entry.WhAreaId}")
               .Distinct()
               .ToList();
        // Only the first barcode is checked, and only by area, not location. With entries in areas
        // 5 and 7 the list is ["5","7"], so a container whose first barcode is in area 9 is held
        // back. It passes only if that barcode already waits for confirmation in this transaction.
        if (!stockCountAreaLocs.Contains(barcodes[0].WhAreaId + "") && !pdaData.WaitingConfirmBarcodes.Any(a => a.TranId == pdaData.TranId && a.Barcode.Id == barcodes[0].Id))
        {
            //----条码库区与当前库区不一致,加入待确认队列----
            PdaRestfulCode code = PdaRestfulCode.P888;
            // Queuing the first barcode lets the next scan of the same container pass the check
            // above; that is how the client's confirmation is taken.
            pdaData.WaitingConfirmBarcodes.Add(new WaitingConfirmBarcode()
            {
                TranId = pdaData.TranId,
                Barcode = barcodes[0]
            });
            // Code P888 with no data asks the client whether to scan anyway. Operation then
            // returns with IsResult set and nothing matched.
            UnifyContext.Fill(new PdaExtrasRestfulResult<BarBarcode>
            {
                Code = (int)code,
                Message = L.Text["条码仓库与当前判断仓库不一致，是否确认扫描?"],
                Data = default,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });

            ret = false;
        }
        return ret;
    }
}
