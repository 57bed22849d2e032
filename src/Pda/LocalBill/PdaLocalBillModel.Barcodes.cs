/*
 * Handles barcode scanning for a PDA local bill whose working state is fetched per transaction
 * through GetPdaData. A scanned barcode is matched to scan detail rows by the configured summary
 * fields. Its quantity is spread over the matched rows, and each allocation is recorded per detail
 * in DetailIncludeBarcodes and per barcode in BarcodeIncludeDetails and BarcodeList. Deleting a
 * barcode or changing a scan quantity clears every allocation, zeroes the detail scan quantities
 * and replays MatchingBarcode for each kept barcode, so allocations are rebuilt from the barcode
 * list. ResetBarcodeOldValue runs before a field edit so that a failed replay can restore the
 * previous quantities.
 */
using Admin.NET.Core;
using Mapster;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System.Reflection;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// Pda单据
/// </summary>
/// <typeparam name="TS">源单据的Model</typeparam>
/// <typeparam name="TT">本单据的Model</typeparam>
/// <typeparam name="TSE">源单据分录的Model</typeparam>
/// <typeparam name="TTE">本单据分录的Model</typeparam>
public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
    where TS : BillEntityBase, new()
    where TT : BillEntityBase, new()
    where TSE : EntryEntityBase, new()
    where TTE : EntryEntityBase, new()
{
    /// <summary>
    /// 根据条码查找上游单据信息
    /// </summary>
    public virtual void GetBarcodeFindSourceInfo(long tranId, BdBarcode barcode)
    {
        // The upstream bill is only loaded when scan-to-find-source is enabled and the barcode's
        // original source bill or its last executed bill carries this bill's configured source
        // key; a null or zero id never qualifies.
        if ((barcode.SrcBillId != null && barcode.SrcBillId != 0 && (barcode.SrcBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey) && Config.BillParams.IsScanBarcodeFindSource) ||
            (barcode.LastExecBillId != null && barcode.LastExecBillId != 0 && (barcode.LastExecBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey) && Config.BillParams.IsScanBarcodeFindSource))
        {
            var isourceId = barcode.SrcBillId;
            // A non-zero LastExecBillId takes precedence over SrcBillId whenever the condition
            // above passed.
            if (barcode.LastExecBillId != null && barcode.LastExecBillId != 0)
            {
                isourceId = barcode.LastExecBillId;
            }
            // Blocks on the asynchronous GetBill, passing the chosen bill id as a string and
            // leaving every lookup field null.
            this.GetBill(new PdaLocalBillLookSelectInput { Key = Key, TranId = tranId,Id = isourceId.ToString(), LookupDataKey = null,LookupKey =null ,DetailIndex = null, IsLocalBill = false }, false).Wait();
        }
    }

    /// <summary>
    /// 扫描条码
    /// </summary>
    public virtual void MatchingBarcode(long tranId, PdaLocalBillBarcode inPutPdaBarcode,decimal? modifyQty = null, List<PdaLocalBillScanDetail> scanDetails = null)
    {
        var billData = GetPdaData(tranId);
        var pdaBarcode = inPutPdaBarcode;
        // An explicit modifyQty wins over the barcode's own Qty; the delete and reset replays pass
        // the previously stored scan quantity here.
        pdaBarcode.CalcBarcode .ScanQty = modifyQty ?? inPutPdaBarcode.Barcode.Qty;
        // A barcode with no warehouse area (null or 0) takes the bill's current stock info.
        if (inPutPdaBarcode.Barcode.WhAreaId == null || inPutPdaBarcode.Barcode.WhAreaId == 0)
        {
            pdaBarcode.SetStockInfo(billData.StockInfo.Adapt<PdaLocalBillStockInfo>(), Config.BillParams.OpType == BarOpType.OutOp);
        }
        else
        {
            var stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
            // Area and location are compared as a combined "area_loc" string, so a difference in
            // either one counts as a different stock.
            if (!($"{billData.StockInfo.WhAreaId}_{billData.StockInfo.WhLocId}").Equals($"{inPutPdaBarcode.Barcode.WhAreaId}_{inPutPdaBarcode.Barcode.WhLocId}"))
            {
                if (Config.BillParams.FirstStockType == FirstStockType.Auto)
                {
                    // Auto mode: looks up the barcode's location joined to its area, and both ids
                    // must match; an unknown pair raises Pda1019 with that "area_loc" text.
                    var st=App.GetService<SqlSugarRepository<BdWhLoc>>(App.RootServices).AsQueryable().LeftJoin<BdWhArea>((t1,t2)=>t2.Id==t1.WhAreaId).Where((t1,t2)=>t2.Id==inPutPdaBarcode.Barcode.WhAreaId && t1.Id==inPutPdaBarcode.Barcode.WhLocId ).Select((t1,t2)=>new {t2.Id,t2.Number,t2.Name,WhLocId=t1.Id,WhLocNumber=t1.Number,WhLocName=t1.Name}).ToList();
                    if (st.Count <= 0)
                    {
                        throw Oops.Bah(PdaErrorCode.Pda1019, $"{inPutPdaBarcode.Barcode.WhAreaId}_{inPutPdaBarcode.Barcode.WhLocId}");
                    }
                    stockInfo.WhAreaId = $"{st[0].Id}";
                    stockInfo.WhAreaNumber = st[0].Number ?? "";
                    stockInfo.WhAreaName = st[0].Name ?? "";
                    stockInfo.WhLocId = $"{st[0].WhLocId}";
                    stockInfo.WhLocNumber = st[0].WhLocNumber ?? "";
                    stockInfo.WhLocName = st[0].WhLocName ?? "";
                    // The bill header stock is only filled from the barcode when it is still empty
                    // or "0", so the first scan with a stock sets it for the bill.
                    if (string.IsNullOrEmpty(billData.StockInfo.WhAreaId) || billData.StockInfo.WhAreaId.Equals("0"))
                    {
                        billData.StockInfo = stockInfo.Adapt<PdaLocalBillStockInfo>();
                    }
                }
                else if (Config.BillParams.FirstStockType == FirstStockType.Select)
                {
                    // Select keeps the bill's chosen stock over the barcode's; NoStock clears the
                    // stock on the barcode.
                    stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
                }
                else if (Config.BillParams.FirstStockType == FirstStockType.NoStock)
                {
                    stockInfo = new PdaLocalBillStockInfo();
                }
            }
            pdaBarcode.SetStockInfo(stockInfo, Config.BillParams.OpType == BarOpType.OutOp);
            RefreshShow(tranId);
        }

        // A detail matches when its joined summary-field values equal the barcode's. Example: with
        // fields Material and Batch, a barcode giving "M1|B1" matches a detail giving "M1|B1". A
        // field flagged IsEmptyNoMatch is left out of the comparison only when both sides are
        // empty.
        var matchingDetails = (scanDetails ?? billData.ScanDetails).Where(r =>
        {
            var orgValue = new List<string>();
            var values = new List<string>();
            foreach (var field in Config.BillParams.SummaryOperationFields)
            {
                var v = PdaLocalBillHelper.GetValue(pdaBarcode.CalcBarcode, field.FieldName)?.ToString() ?? "";
                var sv = r[field.ScanFieldName]?.ToString() ?? "";
                if (field.IsEmptyNoMatch && string.IsNullOrEmpty(sv) && string.IsNullOrEmpty(v))
                {
                    continue;
                }
                orgValue.Add(v);
                values.Add(sv);
            }
            return string.Join("|",values.ToArray()) == string.Join("|",orgValue.ToArray());
        }).OrderBy(r =>
        {
            var emptyCount = 0;
            foreach (var field in Config.BillParams.SummaryOperationFields)
            {
                if (field.IsEmptyNoMatch)
                {
                    var v = PdaLocalBillHelper.GetValue(pdaBarcode.CalcBarcode, field.FieldName)?.ToString() ?? "";
                    var sv = r[field.ScanFieldName]?.ToString() ?? "";
                    if (string.IsNullOrEmpty(sv) && !string.IsNullOrEmpty(v))
                    {
                        emptyCount++;
                    }
                }
            }
            return emptyCount;
        }).ToList();
        if (matchingDetails.Count <= 0)
        {
            // No matching detail: throws unless IsOverSourceItem allows a new detail to be built
            // from the barcode.
            if (!Config.BillParams.IsOverSourceItem)
            {
                //源单没有匹配的值
                throw Oops.Bah(NoMatchingDetailMsg(tranId,pdaBarcode));
            }
            else
            {
                var newDetail = inPutPdaBarcode.Barcode.Adapt<PdaLocalBillScanDetail>();
                //加上基础资料
                foreach (var p in inPutPdaBarcode.Barcode.GetType().GetProperties())
                {
                    if (p.PropertyType.IsSubclassOf(typeof(BdEntityBase)))
                    {
                        if (p.GetValue(inPutPdaBarcode.Barcode) is BdEntityBase objValue)
                        {
                            newDetail[$"{p.Name}Number"] = objValue.Number;
                            newDetail[$"{p.Name}Name"] = objValue.Name;
                        }
                    }
                }
                billData.ScanDetails.Add(newDetail);
                // A new row gets a fresh generated id and IsNew, which later lets its Qty grow
                // with over-scans; SetDetailValue is an override hook for extra values.
                newDetail.DetailId = $"{YitIdHelper.NextId()}";
                newDetail.IsNew = true;
                SetDetailValue(inPutPdaBarcode.Barcode,newDetail);
                matchingDetails.Add(newDetail);
            }
        }

        // Allocation runs on mapped copies, and scan quantities are written back by DetailId only
        // after the over-quantity checks pass.
        var listScanDetails = matchingDetails.Adapt<List<PdaLocalBillScanDetail>>();

        //核算记录
        var listLogScanDetails = new List<(PdaLocalBillScanDetail, PdaLocalBillBarcode, decimal)>();
        var qty = modifyQty ?? inPutPdaBarcode.Barcode.Qty;
        //计算是否可以溢余
        if (!Config.BillParams.IsOverSourceItem&& !Config.BillParams.IsOverSourceQty)
        {
            foreach (var r in listScanDetails)
            {
                var canCount = GetOverQty(r) - r.ScanQty;
                qty -= canCount;
            }

            //源单剩余数量大于扫描数量才允许存储
            if (qty > 0)
            {
                //扫描数量超出源单剩余数量!
                throw Oops.Bah(PdaErrorCode.Pda1014);
            }
        }

        // Restores the full scan quantity, which the headroom check above has reduced.
        qty = pdaBarcode.CalcBarcode.ScanQty;

        //扫描数量分配到每个明细中，并保存在LogScanDetails
        foreach (var r in listScanDetails)
        {
            if (qty <= 0)
            {
                break;
            }
            var addQty = qty;
            var remainingQty = r.Qty - r.ScanQty;
            if (remainingQty <= 0)
            {
                continue;
            }
            if (qty > remainingQty)
            {
                addQty = remainingQty;
                r.ScanQty = r.Qty;
                qty -= remainingQty;
            }
            else
            {
                r.ScanQty += qty;
                qty = 0;
            }

            listLogScanDetails.Add(new(r, pdaBarcode, addQty));
        }

        // Without braces this if governs only the ForEach: the write-back happens here when the
        // first pass absorbed the whole scan.
        if (qty <= 0)
        listScanDetails.ForEach(r =>
        {
            var add = matchingDetails.FirstOrDefault(n => n.DetailId == r.DetailId);
            if (add != null)
            {
                add.ScanQty = r.ScanQty;
            }
        });

        if (qty > 0)
        {
            // With IsOverSourceQty, the whole remainder goes to the last matched detail.
            if (Config.BillParams.IsOverSourceQty)
            {
                //累加到最后一个分录
                var lastMatching = listScanDetails[listScanDetails.Count - 1];
                lastMatching.ScanQty += qty;
                // FirstOrDefault on a value tuple returns default with a null Item1 when no entry
                // exists; because the tuple is a copy, the changed entry must be stored back by
                // index.
                var logScanDetail = listLogScanDetails.FirstOrDefault(r => r.Item1.DetailId == lastMatching.DetailId);
                //增加调核算信息里面
                if (logScanDetail.Item1 != null)
                {
                    logScanDetail.Item3 += qty;
                    //覆盖
                    var index = listLogScanDetails.FindIndex(r => r.Item1.DetailId == lastMatching.DetailId);
                    listLogScanDetails[index] = logScanDetail;
                }
                else
                {
                    listLogScanDetails.Add(new(lastMatching, pdaBarcode, qty));
                }
                // Only rows created from a barcode have their Qty raised to the scanned total;
                // source rows keep their Qty.
                if (lastMatching.ScanQty > lastMatching.Qty && lastMatching.IsNew)
                {
                    lastMatching.Qty = lastMatching.ScanQty;
                }
            }
            else
            {
                // Otherwise a second pass fills details up to GetOverQty, and any quantity still
                // left raises the no-match message.
                foreach (var d in listScanDetails)
                {
                    if (qty <= 0)
                    {
                        break;
                    }
                    var addQty = qty;
                    var remainingQty = GetOverQty(d) - d.ScanQty;
                    if (remainingQty <= 0)
                    {
                        continue;
                    }
                    if (qty > remainingQty)
                    {
                        addQty = remainingQty;
                        d.ScanQty += remainingQty;
                        qty -= remainingQty;
                    }
                    else
                    {
                        d.ScanQty += qty;
                        qty = 0;
                    }
                    var logScanDetail = listLogScanDetails.FirstOrDefault(r => r.Item1.DetailId == d.DetailId);
                    //增加调核算信息里面
                    if (logScanDetail.Item1 != null)
                    {
                        logScanDetail.Item3 += addQty;
                        //覆盖
                        var index = listLogScanDetails.FindIndex(r => r.Item1.DetailId == d.DetailId);
                        listLogScanDetails[index] = logScanDetail;
                    }
                    else
                    {
                        listLogScanDetails.Add(new(d, pdaBarcode, addQty));
                    }
                }
                if (qty > 0)
                {
                    throw Oops.Bah(NoMatchingDetailMsg(tranId, pdaBarcode));
                }
            }
        }
        // Writes the final scan quantities, including any over-allocation, back to the matched
        // detail objects.
        listScanDetails.ForEach(r =>
        {
            var add = matchingDetails.FirstOrDefault(n => n.DetailId == r.DetailId);
            if (add != null)
            {
                add.ScanQty = r.ScanQty;
            }
        });
        // Records each allocation in both directions: detail id to barcode with its quantity, and
        // barcode to detail copy. The barcode is added to BarcodeList last.
        listLogScanDetails.ForEach(r =>
        {
            if (!billData.DetailIncludeBarcodes.ContainsKey(r.Item1.DetailId))
            {
                billData.DetailIncludeBarcodes.Add(r.Item1.DetailId, new List<PdaLocalBillIncludeBarcode>());
            }
            billData.DetailIncludeBarcodes[r.Item1.DetailId].Add(new PdaLocalBillIncludeBarcode(r.Item2, r.Item3));
            pdaBarcode.BarcodeIncludeDetails.Add(r.Item1);
        });
        billData.BarcodeList.Add(pdaBarcode);
    }

    /// <summary>
    /// Empty in the base class; it is called only for details newly created from a barcode.
    /// </summary>
    public virtual void SetDetailValue(BdBarcode barcode, PdaLocalBillScanDetail data)
    {

    }

    /// <summary>
    /// 通用删除数据
    /// </summary>
    /// <exception cref="NotSupportedException"></exception>
    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        // "deleteBarcode" is the only supported data key; any other key throws
        // NotSupportedException.
        if (dataKey == "deleteBarcode")
        {
            return DeleteBarcode(tranId, valueKey);
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    public virtual Task DeleteBarcode(long tranId, string detailId)
    {
        var pdaData = GetPdaData(tranId);
        // Barcode rows are identified by their own DetailId; a missing id raises Pda1029.
        var barcode = pdaData.BarcodeList.Find(r => r.DetailId == detailId);
        if (barcode == null)
        {
            //没有找到需要删除条码分录[$1]相关记录!
            throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
        }

        var tmpPdaBarcodes = new List<PdaLocalBillBarcode>();

        pdaData.BarcodeList.ForEach(b =>
        {
            if (b.DetailId != detailId)
            {
                tmpPdaBarcodes.Add(b);
            }
        });
        //清空
        pdaData.BarcodeList.Clear();
        // Clears all allocations and zeroes the scan quantities, then replays the kept barcodes in
        // their original order with their stored ScanQty, as if the deleted barcode had never been
        // scanned.
        pdaData.DetailIncludeBarcodes.Clear();
        pdaData.ScanDetails.ForEach(r =>
        {
            r.ScanQty = 0;
        });

        var impStockInfo = pdaData.StockInfo;

        foreach (var pdaBarcode in tmpPdaBarcodes) {

            // In Select mode the bill stock is set to each barcode's own stock during its replay
            // so its location survives; the original stock is restored after the loop.
            if (Config.BillParams.FirstStockType == FirstStockType.Select)
            {
                pdaData.StockInfo = pdaBarcode.CalcBarcode.Adapt<PdaLocalBillStockInfo>();
            }
            MatchingBarcode(tranId, pdaBarcode,pdaBarcode.CalcBarcode.ScanQty);
        }
        pdaData.StockInfo = impStockInfo;

        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    public Task ModifyBarcode(long tranId, string json)
    {
        // The JSON must contain the detailId, value and fieldName keys; a missing key makes the
        // dictionary indexer throw.
        var jObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        var detailId = jObj["detailId"]?.ToString() ?? "";
        var value = jObj["value"]?.ToString() ?? "";
        var fieldName = jObj["fieldName"]?.ToString() ?? "";
        var pdaData = GetPdaData(tranId);
        var pdaBarcode = pdaData.BarcodeList.FirstOrDefault(r => r.DetailId == detailId);
        if (pdaBarcode == null)
        {
            throw Oops.Bah(L.Text["没有找到条码记录"]);
        }
        // Snapshots every barcode's current scan quantity into OldQty before the edit, so a failed
        // reallocation can be rolled back.
        ResetBarcodeOldValue(tranId);
        SetObjectValue(pdaBarcode.CalcBarcode, value, fieldName);
        // Only a scan-quantity edit triggers reallocation; other fields change the barcode row
        // alone.
        if (fieldName.Equals(ScanQtyKey,StringComparison.OrdinalIgnoreCase))
        {
            ResetBarcodeScanQty(tranId);
        }
        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    public void ResetBarcodeOldValue(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        pdaData.BarcodeList.ForEach(b => { b.OldQty = b.CalcBarcode.ScanQty; });
    }

    /// <summary>
    /// 根据扫描记录重算明细
    /// </summary>
    public void ResetBarcodeScanQty(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        var tmpPdaBarcodes = new List<PdaLocalBillBarcode>();
        pdaData.BarcodeList.ForEach(b =>
        {
            tmpPdaBarcodes.Add(b);
        });
        //清空
        pdaData.BarcodeList.Clear();
        pdaData.DetailIncludeBarcodes.Clear();
        pdaData.ScanDetails.ForEach(r =>
        {
            r.ScanQty = 0;
        });
        // If any replay throws, OldQty is restored, the state is cleared and replayed again to
        // rebuild the pre-edit allocation, and the exception is rethrown without RefreshShow.
        try
        {
            foreach (var pdaBarcode in tmpPdaBarcodes)
            {
                MatchingBarcode(tranId, pdaBarcode, pdaBarcode.CalcBarcode.ScanQty);
            }
        }
        catch (Exception)
        {
            //数量超过源单剩余数量之类的异常，回滚到之前，不保存结果
            tmpPdaBarcodes.ForEach(b => { b.CalcBarcode.ScanQty = b.OldQty; });
            pdaData.BarcodeList.Clear();
            pdaData.DetailIncludeBarcodes.Clear();
            pdaData.ScanDetails.ForEach(r =>
            {
                r.ScanQty = 0;
            });
            foreach (var pdaBarcode in tmpPdaBarcodes)
            {
                MatchingBarcode(tranId, pdaBarcode, pdaBarcode.CalcBarcode.ScanQty);
            }
            throw;
        }
        RefreshShow(tranId);
    }

    /// <summary>
    /// 通用查询字段数据
    /// </summary>
    public override async Task<object> LocalBillSelectFieldData(PdaLocalBillSelectDataInput input)
    {
        // Both handled keys return the refreshed transaction data; any other key goes to the base
        // implementation.
        switch (input.FieldKey)
        {
            //修改条码分录
            case "modifyBarcode":
                await ModifyBarcode(input.TranId, input.FieldValue);
                return GetPdaData(input.TranId);
            case "HideFinishScanQtyChange":
                await HideFinishScanQtyDetail(input.TranId,input.FieldValue);
                return GetPdaData(input.TranId);
            default:
                return await base.LocalBillSelectFieldData(input);
        }
    }
}
