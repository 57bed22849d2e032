/*
 * Scans a barcode against a transfer out-stock task model. It loads the bill data and model from
 * the cache, finds and syncs the barcode, returns quietly if none is found, and rejects
 * duplicates. Under a lock on the model it temporarily swaps the model's summary operation fields.
 * The first pass matches on material, batch, source area and source location, and scans directly
 * if the matches cover the barcode quantity exactly. Otherwise a second pass matches by material
 * alone over rows that allow batch replacement plus the rows matched in the first pass, and rows
 * that do not allow replacement must still agree on batch, area and location. The original fields
 * are restored in finally, and the private ScanBarcode decides how to handle a quantity shortfall.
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
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Scan.Proj
{
    /// <summary>
    /// 调拨单--出库
    /// </summary>
    public class ProjPdaLocalBillTaskToOutStockBarcodeOperation : PdaScanBarcodeOperationBase
    {
        public ProjPdaLocalBillTaskToOutStockBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Operation(PdaLocalBillScanBarcodeArgs args)
        {
            var barStr = (args.BarcodeString ?? "").Split(new char[] { ';' })[0];
            var cacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
            var billData = (PdaLocalBillData)cacheService.GetBillData(args.Key, args.TranId);
            var billModel = (PdaLocalBillStkTask_StkOutStockModel)cacheService.GetPdaModel(billData.ModelKey);

            var barcodeRep = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);
            var barcode = barcodeRep.AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != Lanvirex.Core.Enum.BdBarcodeStatus.Void);
            var opService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
            barcode = opService.SyncBarcode(args, barcode);

            if (barcode == null)
            {
                // Unlike the source-bill operation, a missing barcode ends the operation without
                // an error and without setting IsResult.
                return;
            }

            if (billData.BarcodeList.Exists(b => b.Barcode.Id == barcode.Id))
            {
                throw Oops.Bah(PdaErrorCode.Pda1015, barcode.Barcode);
            }
            var details = new List<PdaLocalBillScanDetail>();

            // SummaryOperationFields and IsOverSourceQty are changed on the model's config and put
            // back later. Locking the cached model keeps concurrent scans on it from seeing each
            // other's temporary settings.
            lock (billModel)
            {
            // Adapt copies the current fields, so the finally block and the direct-scan path can
            // restore them.
            var oldFields = billModel.Config.BillParams.SummaryOperationFields.Adapt<List<PdaLocalBillSummaryOperationField>>();

            // First pass: a strict match on material number, batch, source area and source
            // location.
            billModel.Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },

                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },

                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhAreaNumber",
                        ScanFieldName = "SrcWhAreaNumber"
                    },

                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "WhLocId",
                        ScanFieldName = "SrcWhLocId"
                    }
                };
            try
            {
                var info = billModel.CheckMatchingQty(args.TranId, new PdaLocalBillBarcode(barcode, barcode.Qty), null);
                // These are the scan detail rows hit by the strict match. Their ids become
                // matchDetailIds, which sets the row order later.
                details = billData.ScanDetails.Where(r => info.Infos.Select(m => m.Detail.DetailId).ToList().Contains(r.DetailId)).ToList();

                // This path needs an exact cover. For a barcode Qty of 10, matches of 6+4 scan
                // here with the original fields, while a single 6 falls through to the second
                // pass.
                if (info.Infos.Count > 0 && info.Infos.Sum(r => r.Qty) == barcode.Qty)
                {

                    ScanBarcode(args.TranId, billModel, barcode, args, info, oldFields, billData.ScanDetails);
                    return;
                }

                // Second pass: matching on material number only.
                billModel.Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    }
                };

                var matchDetailIds = details.Select(r => r.DetailId).ToList();
                // The candidates are every row whose IsAllowBatchNoReplace converts to true, plus
                // the strictly matched rows not already included.
                details = billData.ScanDetails.Where(r => Convert.ToBoolean(r["IsAllowBatchNoReplace"])).ToList();
                var exceptIds = matchDetailIds.Except(details.Select(r => r.DetailId).ToList()).ToList();
                if (exceptIds.Count > 0)
                {
                    details.AddRange(billData.ScanDetails.Where(r => exceptIds.Contains(r.DetailId)).ToList());
                }

                if (matchDetailIds.Count > 0)
                {
                    // Strictly matched rows come first, in their match order, and the rest keep
                    // their relative order, since they all get IndexOf -1 and LINQ ordering is
                    // stable. Matched [7,3] with candidates [5,3,7] gives [7,3,5].
                    details = details.OrderByDescending(r => matchDetailIds.Contains(r.DetailId)).ThenBy(r => matchDetailIds.IndexOf(r.DetailId)).ToList();
                }

                // This overload limits matching to the candidate rows built above.
                info = billModel.CheckMatchingQty(args.TranId, new PdaLocalBillBarcode(barcode, barcode.Qty), barcode.Qty, details);

                // With no match at all, the sum is 0, which is below the barcode Qty.
                // ScanBarcode's shortfall handling then runs with the original fields and the
                // candidate list.
                if (info.Infos.Count == 0)
                {
                    ScanBarcode(args.TranId, billModel, barcode, args, info, oldFields, details);
                    return;
                }
                foreach (var item in info.Infos)
                {
                    // A missing or unparsable value leaves the flag false, so the row is treated
                    // as not allowing replacement.
                    bool.TryParse(item.Detail["IsAllowBatchNoReplace"]?.ToString() ?? "", out bool isAllow3PLBarcode);
                    if (!isAllow3PLBarcode)
                    {
                        // Rows that do not allow replacement must still equal the barcode's batch,
                        // area number and location number. The first mismatch refuses the whole
                        // scan and names the row's material.
                        if (item.Detail.BatchNo != barcode.BatchNo)
                        {
                            throw Oops.Bah(L.Text["明细行[{0}]不允许更换批号,批号不匹配", item.Detail.MaterialName]);
                        }
                        if (item.Detail.SrcWhAreaNumber != barcode.WhArea.Number)
                        {
                            throw Oops.Bah(L.Text["明细行[{0}]不允许更换批号,库区不匹配", item.Detail.MaterialName]);
                        }
                        if (item.Detail.SrcWhLocNumber != barcode.WhLoc.Number)
                        {
                            throw Oops.Bah(L.Text["明细行[{0}]不允许更换批号,库位不匹配", item.Detail.MaterialName]);
                        }
                    }
                }
                // The rows are rebuilt from the second-pass matches and reordered the same way,
                // with strict matches first.
                details = billData.ScanDetails.Where(r => info.Infos.Select(m => m.Detail.DetailId).ToList().Contains(r.DetailId)).ToList();

                if (matchDetailIds.Count > 0)
                {
                    details = details.OrderByDescending(r => matchDetailIds.Contains(r.DetailId)).ThenBy(r => matchDetailIds.IndexOf(r.DetailId)).ToList();
                }

                // The material-only list goes in as the fields for ScanBarcode to apply, so the
                // model records the scan under that grouping. The finally block then puts the
                // original fields back.
                ScanBarcode(args.TranId, billModel, barcode, args, info, new List<PdaLocalBillSummaryOperationField>
                {
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    }
                }, details);
                return;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and the finally block still restores the
                // original fields.
                throw;
            }
            finally
            {
                billModel.Config.BillParams.SummaryOperationFields = oldFields;
            }
            }

        }

        private void ScanBarcode(long tranId, PdaLocalBillStkTask_StkOutStockModel billModel, BdBarcode barcode, PdaLocalBillScanBarcodeArgs args,
            PdaLocalBillMatchingInfo info, List<PdaLocalBillSummaryOperationField> oldFields, List<PdaLocalBillScanDetail> scanDetails)
        {
            // The given field list is applied to the config before any model scan in this method.
            billModel.Config.BillParams.SummaryOperationFields = oldFields;
            // Shortfall branch: the matched quantity is less than the barcode Qty.
            if (info.Infos.Sum(r => r.Qty) < barcode.Qty)
            {
                // When the material's IsOverOut is false, the barcode is scanned without a detail
                // list, and the model handles the remainder.
                if (barcode.Material.IsOverOut == false)
                {
                    billModel.ScanBarcode(args.TranId, barcode, null, null, null);
                    args.Barcodes.Add(barcode);
                    args.IsResult = true;
                }
                else
                {
                    var oldIsOverSource = billModel.Config.BillParams.IsOverSourceQty;
                    // This is a trial match that allows exceeding the source quantity. The flag is
                    // restored in finally, even if matching throws.
                    billModel.Config.BillParams.IsOverSourceQty = true;
                    PdaLocalBillMatchingInfo info2;
                    try
                    {
                        info2 = billModel.CheckMatchingQty(tranId, new PdaLocalBillBarcode(barcode, barcode.Qty), barcode.Qty, scanDetails);
                    }
                    finally
                    {
                        billModel.Config.BillParams.IsOverSourceQty = oldIsOverSource;
                    }

                    // If the trial found rows, the scan itself also runs with IsOverSourceQty
                    // forced on, restored afterwards.
                    if (info2.Infos.Count > 0)
                    {
                        billModel.Config.BillParams.IsOverSourceQty = true;

                        try
                        {
                            var sDetails = scanDetails;
                            var billKeys = new string[] { "StkTask_StkTransfer_SCYLQD", "StkTask_StkTransfer_CJLLSQ", "StkTask_StkTransfer_WWYLQD" };
                            // For these three bill keys, the over-quantity scan is limited to one
                            // row. It is the row of the first trial match, or the first candidate
                            // if that row is not in the list.
                            if (billKeys.Contains(args.Key))
                            {
                                sDetails = new List<PdaLocalBillScanDetail> { scanDetails.FirstOrDefault(r => r.DetailId == info2.Infos[0].Detail.DetailId) ?? scanDetails[0] };
                            }
                            billModel.ScanBarcode(args.TranId, barcode, null, null, sDetails);
                            args.Barcodes.Add(barcode);
                            args.IsResult = true;
                        }
                        finally
                        {
                            billModel.Config.BillParams.IsOverSourceQty = oldIsOverSource;
                        }
                    }
                    else
                    {
                        // The trial found nothing, so the scan runs over the candidate rows with
                        // the normal over-source setting.
                        billModel.ScanBarcode(args.TranId, barcode, null, null, scanDetails);
                        args.Barcodes.Add(barcode);
                        args.IsResult = true;
                    }
                }
            }
            else
            {
                // The matches cover the full barcode quantity, so the scan runs over the given
                // rows.
                billModel.ScanBarcode(args.TranId, barcode, null, null, scanDetails);
                args.Barcodes.Add(barcode);
                args.IsResult = true;
            }
        }
    }
}
