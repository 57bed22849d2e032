/*
 * Handles a barcode scan for a cached local bill. It loads the bill data and model from the PDA
 * cache, reads the first non-void barcode record matching the text before the first ';', passes it
 * through the project operation service's sync, and rejects a missing or already-scanned barcode.
 * If the barcode has a last executed bill, those fields overwrite its source bill fields. The
 * private step then gets the matched stock location from the model. It checks that the barcode's
 * pending-inspection status agrees with that location's IsPutAwayNonInspect flag, and only then
 * records the scan on the model and in the args.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System;
using System.Linq;

namespace Lanvirex.Application.Pda.Scan.Proj
{
    /// <summary>
    /// 原料临时转移--源单ROPRTK作业条码检测操作
    /// </summary>
    public class ProjPdaLocalBillScanSourceBillTKOperation : PdaScanBarcodeOperationBase
    {
        public ProjPdaLocalBillScanSourceBillTKOperation(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Operation(PdaLocalBillScanBarcodeArgs args)
        {
            var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
            var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);
            IPdaLocalBillModel billModel = (IPdaLocalBillModel)cacheService.GetPdaModel(billData.ModelKey);
            // A null barcode string becomes empty, and only the part before the first ';' is used,
            // so "B001;5" looks up "B001".
            var barStr = (args.BarcodeString ?? "").Split(';')[0];

            var barRep = App.GetService<SqlSugarRepository<StkReceiveBarcodeEntry>>(ServiceProvider);
            // The repository is typed for StkReceiveBarcodeEntry, but Change<BdBarcode>() makes
            // the query run against BdBarcode.
            var bar = barRep.Change<BdBarcode>().AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Void);

            var opService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
            bar = opService.SyncBarcode(args, bar);
            // The null check comes after SyncBarcode, so the "not found" error depends on what the
            // sync returns, not only on the database lookup.
            if (bar == null)
            {
                throw Oops.Bah(L.Text["没有找到条码[{0}]", barStr]);
            }

            //转换
            if (bar.LastExecBillId != null)
            {
                // Only when a last executed bill exists, its id, key, number, entry id and entry
                // sequence become the barcode's source fields. The object handed to the model then
                // carries that bill as its source.
                bar.SrcBillId = bar.LastExecBillId;
                bar.SrcBillKey = bar.LastExecBillKey;
                bar.SrcBillNo = bar.LastExecBillNo;
                bar.SrcBillEntryId = bar.LastExecBillEntryId;
                bar.SrcBillEntrySeq = bar.LastExecBillEntrySeq;
            }

            // The check compares by barcode Id against the bill's scanned list, so scanning the
            // same barcode twice in one transaction fails with Pda1015.
            if (billData.BarcodeList.Exists(b => b.Barcode.Id == bar.Id))
            {
                throw Oops.Bah(PdaErrorCode.Pda1015, bar.Barcode);
            }
            ScanBarcode(args.TranId, bar, args, billModel);
        }

        private void ScanBarcode(long tranId, BdBarcode bdBarcode, PdaLocalBillScanBarcodeArgs args, IPdaLocalBillModel billModel)
        {
            // The barcode's full Qty is checked, and the returned StockInfo supplies the target
            // location used below.
            var info = billModel.CheckMatchingQty(tranId, new PdaLocalBillBarcode(bdBarcode, bdBarcode.Qty), null);

            var barcodeRep = App.GetService<SqlSugarRepository<BdWhLoc>>(ServiceProvider);

            if (info.StockInfo == null || string.IsNullOrEmpty(info.StockInfo.WhLocId))
            {
                throw Oops.Bah(L.Text["库位不能为空"]);
            }
            // WhLocId is held as a string, so long.Parse throws if it is not numeric.
            var locId = long.Parse(info.StockInfo.WhLocId);
            BdWhLoc loc = barcodeRep.GetFirst(r=>r.Id== locId);
            // A pending-inspection barcode may only go to a location flagged IsPutAwayNonInspect,
            // and any other barcode only to a location without that flag.
            if (bdBarcode.Status == BdBarcodeStatus.PendingInspection)
            {
                if (!loc.IsPutAwayNonInspect)
                {
                    throw Oops.Bah(L.Text["条码待检,不能入质检仓位"]);
                }
            }
            else
            {
                if (loc.IsPutAwayNonInspect)
                {
                    throw Oops.Bah(L.Text["条码非待检,不能入质检仓位"]);
                }
            }

            billModel.ScanBarcode(args.TranId, bdBarcode, null, null);
            args.Barcodes.Add(bdBarcode);
            args.IsResult = true;
        }
    }
}
