/*
 * Handles one PDA scan for a local bill, using the bill data and bill model cached under the
 * scan's key and transaction id. The barcode is looked up by the text before the first ';', and
 * SyncBarcode may create it when it is missing. A found barcode gets its last executed bill copied
 * into its source fields, is rejected if already on the bill, and then must pass a quantity match
 * and a location-versus-status check before the bill model accepts it.
 */
using System.Linq;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.Pda.Scan.Proj;

/// <summary>
/// 项目特殊扫描逻辑
/// </summary>
public class ProjPdaLocalBillScanSourceBillSjOperation : PdaScanBarcodeOperationBase
{
    public ProjPdaLocalBillScanSourceBillSjOperation(IServiceProvider serviceProvider) 
        : base(serviceProvider)
    {
            
    }

    /// <inheritdoc />
    public override void Operation(PdaLocalBillScanBarcodeArgs args)
    {
        var pdaCacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
        // The cached bill data must be a PdaLocalBillData; its ModelKey selects the bill model.
        var billData = (PdaLocalBillData)pdaCacheService.GetBillData(args.Key, args.TranId);
        var billModel = (IPdaLocalBillModel)pdaCacheService.GetPdaModel(billData.ModelKey);
        // Only the first ';'-separated part is the barcode, e.g. "ABC;5" gives "ABC"; a null
        // string becomes "".
        var barStr = (args.BarcodeString ?? "").Split(';')[0];
        var repository = App.GetService<SqlSugarRepository<StkReceiveBarcodeEntry>>(ServiceProvider);
        // Voided barcodes are treated as not found, which leaves the decision to SyncBarcode.
        var barResult = repository.Change<BdBarcode>().AsQueryable()
                                  .IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.作废);
        // 查询KC7数据, 生成条码
        var projLocalBillBarService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
        barResult = projLocalBillBarService.SyncBarcode(args, barResult);
        if (barResult == null)
        {
            // An unknown barcode ends the scan silently, with nothing added and IsResult left
            // unset.
            return;
        }
        
        // Only a barcode with a last executed bill overwrites its source fields; otherwise the
        // existing source bill stays.
        if (barResult.LastExecBillId != null)
        {
            barResult.SrcBillId = barResult.LastExecBillId;
            barResult.SrcBillKey = barResult.LastExecBillKey;
            barResult.SrcBillNo = barResult.LastExecBillNo;
            barResult.SrcBillEntryId = barResult.LastExecBillEntryId;
            barResult.SrcBillEntrySeq = barResult.LastExecBillEntrySeq;
        }

        // A barcode whose Id is already in the bill's list is rejected with Pda1015.
        if (billData.BarcodeList.Exists(b => b.Barcode.Id == barResult.Id))
        {
            throw Oops.Bah(PdaErrorCode.Pda1015, barResult.Barcode);
        }
        
        ScanBarcode(args.TranId, barResult, args, billModel);
    }
    
    /// <summary>
    /// Runs after duplicates are excluded; it adds the barcode only when the quantity match and the
    /// location rules both pass.
    /// </summary>
    private void ScanBarcode(long tranId, BdBarcode bdBarcode, PdaLocalBillScanBarcodeArgs args, IPdaLocalBillModel billModel)
    {
        //检查数量
        var matchingInfo = billModel.CheckMatchingQty(tranId, new PdaLocalBillBarcode(bdBarcode, bdBarcode.Qty), null);
        
        // 检查库位与条码状态
        {
            var repository = App.GetService<SqlSugarRepository<BdWhLoc>>(ServiceProvider);
            // The matched stock info must name a location, since the status rules depend on that
            // location.
            if (matchingInfo.StockInfo == null || matchingInfo.StockInfo.WhLocId == null || matchingInfo.StockInfo.WhLocId == "")
            {
                throw Oops.Bah(L.Text["库位不能为空"]);
            }
            var locId = long.Parse(matchingInfo.StockInfo.WhLocId);
            var whInfo = repository.GetFirst(r => r.Id == locId);
            // A location flagged IsPutAwayNonInspect accepts QAQualified, Checked or QAAccepted
            // barcodes; any other location accepts only Checked ones.
            if (whInfo.IsPutAwayNonInspect)
            {
                if (bdBarcode.Status != BdBarcodeStatus.QAQualified && bdBarcode.Status != BdBarcodeStatus.Checked &&
                    bdBarcode.Status != BdBarcodeStatus.QAAccepted)
                {
                    throw Oops.Bah(L.Text["条码质量未检允收,不能入质检仓位"]);
                }
            }
            else if (bdBarcode.Status != BdBarcodeStatus.Checked)
            {
                throw Oops.Bah(L.Text["条码合格,不能入质检仓位"]);
            }
        }

        // The bill model records the barcode before it is added to args and the scan is marked as
        // having a result.
        billModel.ScanBarcode(args.TranId, bdBarcode);
        args.Barcodes.Add(bdBarcode);
        args.IsResult = true;
    }
}
