/*
 * Matches a scanned barcode against the detail rows of a PDA bill session and splits the barcode's
 * quantity across them. CheckMatchingQty first settles the stock location for the barcode. It may
 * then pull rows from the barcode's source bill into the session's scan details, filter and order
 * candidate rows by the configured summary fields, narrow them further for inventory counts, and
 * allocate the quantity row by row up to each row's remaining capacity. GetOverQty gives the same
 * capacity ceiling as a total, and NoMatchingDetailMsg builds the text for a barcode that matches
 * no row.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill;

public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel where TS : BillEntityBase, new() where TT : BillEntityBase, new() where TSE : EntryEntityBase, new() where TTE : EntryEntityBase, new()
{
    /// <summary>
    /// 匹配业务时记录条码拆出的数量
    /// </summary>
    /// <param name="tranId">会话id</param>
    /// <param name="inPutPdaBarcode">出去条码</param>
    /// <param name="modifyQty">修改数量</param>
    ///<remarks> 将匹配的明细以及数量分摊并返回 </remarks>>
    public virtual PdaLocalBillMatchingInfo CheckMatchingQty(long tranId, PdaLocalBillBarcode inPutPdaBarcode, decimal? modifyQty = null, List<PdaLocalBillScanDetail> matchDetails = null)
    {
        var billData = GetPdaData(tranId);
        var pdaBarcode = inPutPdaBarcode;
        // The full quantity is set on the calculated barcode first; it is cut back to the
        // allocated part only after allocation succeeds.
        pdaBarcode.CalcBarcode.ScanQty = modifyQty ?? inPutPdaBarcode.Barcode.Qty;
        var info = new PdaLocalBillMatchingInfo();
        #region 条码若指定了仓库 优先指定条码的仓库
        // A barcode with no area (null or 0) simply takes a copy of the bill's current stock info.
        if (inPutPdaBarcode.Barcode.WhAreaId is null || inPutPdaBarcode.Barcode.WhAreaId == 0)
        {
            info.StockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
            // The second argument is true only when the bill's operation type is Inventory.
            pdaBarcode.SetStockInfo(info.StockInfo, Config.BillParams.OpType == BarOpType.Inventory);
        }
        else
        {
            var stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
            // Both locations are compared as "area_loc" strings, so the bill's string ids "12" and
            // "5" equal barcode ids 12 and 5 ("12_5"). When they are equal, the bill's stock info
            // is used with no lookup.
            if (!$"{billData.StockInfo.WhAreaId}_{billData.StockInfo.WhLocId}"
                .Equals($"{inPutPdaBarcode.Barcode.WhAreaId}_{inPutPdaBarcode.Barcode.WhLocId}"))
            {
                // When the barcode's location differs, FirstStockType decides whether the
                // barcode's location (Default), the bill's location (Select) or an empty one
                // (NoStock) applies.
                if (Config.BillParams.FirstStockType == FirstStockType.Default)
                {
                    // The query joins the location to its area and filters on both barcode ids. If
                    // no row comes back, it throws Pda1019 with the "area_loc" text.
                    if (App.GetService<SqlSugarRepository<BdWhLoc>>(ServiceProvider).AsQueryable().LeftJoin<BdWhArea>((t1, t2) => t2.Id == t1.WhAreaId).Where((t1, t2) => t2.Id == inPutPdaBarcode.Barcode.WhAreaId && t1.Id == inPutPdaBarcode.Barcode.WhLocId)
                        .Select((t1, t2) => new { WhAreaId = t2.Id, WhAreaNumber = t2.Number, WhAreaName = t2.Name, WhLocId = t1.Id, WhLocNumber = t1.Number, WhLocName = t1.Name }).ToList() is
                        not { Count: > 0 } list)
                        throw Oops.Bah(PdaErrorCode.Pda1019, $"{inPutPdaBarcode.Barcode.WhAreaId}_{inPutPdaBarcode.Barcode.WhLocId}");
                    var first = list[0];
                    stockInfo.WhAreaId = $"{first.WhAreaId}";
                    stockInfo.WhAreaNumber = first.WhAreaNumber ?? "";
                    stockInfo.WhAreaName = first.WhAreaName ?? "";
                    stockInfo.WhLocId = $"{first.WhLocId}";
                    stockInfo.WhLocNumber = first.WhLocNumber ?? "";
                    stockInfo.WhLocName = first.WhLocName ?? "";
                    // The bill header adopts the barcode's location only while it has no area yet
                    // (empty or "0"). An area already set on the bill is never replaced here.
                    if (string.IsNullOrEmpty(billData.StockInfo.WhAreaId) || billData.StockInfo.WhAreaId.Equals("0"))
                        billData.StockInfo = stockInfo.Adapt<PdaLocalBillStockInfo>();
                }
                else if (Config.BillParams.FirstStockType == FirstStockType.Select)
                {
                    stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
                }
                else if (Config.BillParams.FirstStockType == FirstStockType.NoStock)
                {
                    stockInfo = new PdaLocalBillStockInfo();
                }
            }

            pdaBarcode.SetStockInfo(stockInfo, Config.BillParams.OpType == BarOpType.Inventory);
            info.StockInfo = stockInfo;
        }
        #endregion 条码若指定了仓库 优先指定条码的仓库
        //先获取一下单据信息，因为有些启用单据可能在单据头上有物料等关联信息
        #region 匹配源单

        var scanDetails = billData.ScanDetails;
        // Source rows are looked up only when source lookup by scan is enabled and the barcode
        // carries a non-zero source or last-executed bill id whose key equals the configured
        // source key.
        if (pdaBarcode.Barcode.SrcBillId is not null && pdaBarcode.Barcode.SrcBillId != 0 && ((pdaBarcode.Barcode.SrcBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey) && Config.BillParams.IsScanBarcodeFindSource) ||
            pdaBarcode.Barcode.LastExecBillId is not null && pdaBarcode.Barcode.LastExecBillId != 0 && ((pdaBarcode.Barcode.LastExecBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey) && Config.BillParams.IsScanBarcodeFindSource))
        {
            // The source bill id is preferred, and the last-executed id is used when the source id
            // is null or 0. The async CreateDetail is awaited synchronously through Result.
            var (sourceHead, sourceDetails) = CreateDetail(new PdaLocalBillLookSelectInput()
            {
                Key = Key,
                TranId = tranId,
                LookupDataKey = null!,
                LookupKey = null!,
                Id = (pdaBarcode.Barcode.SrcBillId is null or 0 ? pdaBarcode.Barcode.LastExecBillId : pdaBarcode.Barcode.SrcBillId)?.ToString() ?? "",
                DetailIndex = null,
                IsLocalBill = false
            }, false).Result;

            if (sourceDetails is { Count: > 0 })
            {
                // The fourth tuple item holds the new scan rows. Because scanDetails is the bill's
                // own list, those rows become candidates below only when no matchDetails list is
                // passed.
                var scanInfo = SetSourceInfo(tranId, new() { sourceHead }, sourceDetails, pdaBarcode.Barcode, true);
                if (scanInfo.Item4 != null)
                    scanDetails.AddRange(scanInfo.Item4);
            }
            #endregion 匹配源单

        }
        //单据上匹配的行
        var matchingDetails = (matchDetails ?? billData.ScanDetails).Where(r =>
        {
            // Paired value lists are built per field and joined with "|", so a row matches only
            // when every compared field is equal.
            List<string> matchingSummary = new();
            List<string> detailSummary = new();
            foreach (var col in Config.BillParams.SummaryOperationFields)
            {
                var barValue = PdaLocalBillHelper.GetValue(pdaBarcode.CalcBarcode, col.FieldName)?.ToString() ?? "";
                var detailValue = r[col.ScanFieldName]?.ToString() ?? "";
                // A field flagged IsEmptyNoMatch is left out of the comparison when either side is
                // empty, so it acts as a wildcard. For example, a barcode with material M1 and no
                // batch matches a row with M1 and batch B7.
                if (!col.IsEmptyNoMatch || !string.IsNullOrEmpty(detailValue) && !string.IsNullOrEmpty(barValue))
                {
                    matchingSummary.Add(barValue);
                    detailSummary.Add(detailValue);
                }
            }

            return string.Join("|", detailSummary.ToArray()) == string.Join("|", matchingSummary.ToArray());
        }).OrderBy(r =>
        {
            // The sort key counts the wildcard fields that were skipped for this row. Rows matched
            // on more real values come first, and ties keep their list order.
            var numOef = 0;
            foreach (var col in Config.BillParams.SummaryOperationFields)
            {
                if (!col.IsEmptyNoMatch) continue;
                var barValue = PdaLocalBillHelper.GetValue(pdaBarcode.CalcBarcode, col.FieldName)?.ToString() ?? "";
                var detailValue = r[col.ScanFieldName]?.ToString() ?? "";
                if (string.IsNullOrEmpty(detailValue) || string.IsNullOrEmpty(barValue))
                {
                    numOef++;
                }
            }

            return numOef;
        }).ToList();
        //如果匹配的行大于0 则分摊更新数量
        #region 分摊行
        if (matchingDetails.Count <= 0)
        {
            // Without IsOverSourceItem, an unmatched barcode returns info with no shares.
            if (!Config.BillParams.IsOverSourceItem)
            {
                return info;
            }

            // The new row is mapped from the barcode and is added only to the local candidate
            // list, not to the bill's scan details.
            var scanDetail = inPutPdaBarcode.Barcode.Adapt<PdaLocalBillScanDetail>();
            var properties = inPutPdaBarcode.Barcode.GetType().GetProperties();
            foreach (var property in properties)
            {
                // For each base-data entity property on the barcode that is not null, the new row
                // gets "{Property}Number" and "{Property}Name" from it.
                if (property.PropertyType.IsSubclassOf(typeof(BdEntityBase)))
                {
                    if (property.GetValue(inPutPdaBarcode.Barcode) is BdEntityBase value)
                    {
                        scanDetail[$"{property.Name}Number"] = value.Number;
                        scanDetail[$"{property.Name}Name"] = value.Name;
                    }
                }
            }

            // A fresh Snowflake id from YitIdHelper becomes the row's DetailId, and the row is
            // flagged as new.
            scanDetail.DetailId = $"{YitIdHelper.NextId()}";
            scanDetail.IsNew = true;
            matchingDetails.Add(scanDetail);
        }
        if (Config.BillParams.OpType == BarOpType.Inventory)
        {
            if (matchingDetails.Count > 1)
            {
                // With several candidates in an inventory count, rows created for this barcode's
                // serial number win. Otherwise only rows with no creating serial number are kept.
                if (matchingDetails.Any(r => (r["CreateBarSerialNum"] ?? "").ToString() == inPutPdaBarcode.Barcode.SerialNum))
                {
                    matchingDetails = matchingDetails.Where(r => (r["CreateBarSerialNum"] ?? "").ToString() == inPutPdaBarcode.Barcode.SerialNum).ToList();
                }
                else
                {
                    matchingDetails = matchingDetails.Where(r => string.IsNullOrEmpty((r["CreateBarSerialNum"] ?? "").ToString())).ToList();
                }

                // The first fully scanned row is one whose ScanQty equals its Qty and is above
                // zero.
                var detailModel = matchingDetails.FirstOrDefault(r =>
                    r.Qty == r.ScanQty && r.ScanQty > decimal.Zero);
                // If that row belongs to a barcode not yet on the bill, its ScanQty is reset (to
                // the summed scan quantity of same-text barcodes when
                // IsInventoryHaveMatchingSumStock is set, otherwise to zero), and all candidates
                // stay. If the barcode is already on the bill, only that row is kept.
                if (detailModel is { Qty: > decimal.Zero } && !billData.BarcodeList.Any(r => r.Barcode.Id == inPutPdaBarcode.Barcode.Id))
                {
                    detailModel.ScanQty = Config.BillParams.IsInventoryHaveMatchingSumStock
                        ? billData.BarcodeList.Where(r => r.Barcode.Barcode == inPutPdaBarcode.Barcode.Barcode).Sum(r => r.CalcBarcode.ScanQty)
                        : decimal.Zero;
                    detailModel = null;
                }
                matchingDetails = detailModel is null ? matchingDetails : new() { detailModel };
            }
        }

        var qty = modifyQty ?? inPutPdaBarcode.Barcode.Qty;
        // A check only: the shares are kept apart, ScanBarcode records the barcode on the bill.
        var detailIncludeBarcodes = new Dictionary<string, List<PdaLocalBillIncludeBarcode>>();
        try
        {
            var leftCalcQty = qty;
            foreach (var detail in matchingDetails)
            {
                //当匹配数为0 时不再分摊
                if (leftCalcQty <= 0) break;
                // Remaining capacity is Qty minus ScanQty.
                var overQty = detail.Qty - detail.ScanQty;
                if (Config.BillParams.IsOverCharge)
                {
                    // With overcharge allowed, the capacity grows by a percentage of the source
                    // quantity, or of Qty when the source quantity is 0. For example, Qty 100,
                    // ScanQty 90, source 0 and In 10% give 10 + 100 − 90 = 20.
                    overQty = Config.BillParams.OpType switch
                    {
                        BarOpType.In => (detail.SourceBillQty == 0 ? detail.Qty : detail.SourceBillQty) *
                                        (detail.InOverPercent / 100) + detail.Qty - detail.ScanQty,
                        BarOpType.Out => (detail.SourceBillQty == 0 ? detail.Qty : detail.SourceBillQty) *
                                         (detail.OutOverPercent / 100) + detail.Qty - detail.ScanQty,
                        _ => detail.Qty - detail.ScanQty
                    };
                }
                if (overQty <= 0) continue;

                // Each row takes as much as it can hold. For example, 30 over rows with capacities
                // 20 and 15 gives 20 to the first row, 10 to the second and leaves 0.
                var minQty = Math.Min(leftCalcQty, overQty);

                // The row is linked to the barcode through BarcodeIncludeDetails. The share itself
                // is returned in info.Infos, and the row's ScanQty is not raised here.
                pdaBarcode.BarcodeIncludeDetails.Add(detail);
                if (!detailIncludeBarcodes.ContainsKey(detail.DetailId))
                {
                    detailIncludeBarcodes.Add(detail.DetailId, new List<PdaLocalBillIncludeBarcode>());
                }

                detailIncludeBarcodes[detail.DetailId]
                    .Add(new PdaLocalBillIncludeBarcode(inPutPdaBarcode, minQty));

                info.Infos.Add(new PdaLocalBillMatchingDetailInfo(detail, minQty));
                leftCalcQty -= minQty;
            }

            // With IsOverSourceQty, any leftover goes to the last allocated share. If nothing was
            // allocated, it goes to the last candidate row, which throws into the catch below when
            // the candidate list is empty.
            if (leftCalcQty > decimal.Zero && Config.BillParams.IsOverSourceQty)
            {
                if (info.Infos.Count == 0)
                {
                    info.Infos.Add(new PdaLocalBillMatchingDetailInfo(matchingDetails[^1], leftCalcQty));
                    var lastMatching = matchingDetails[^1];
                    if (!detailIncludeBarcodes.ContainsKey(lastMatching.DetailId))
                        detailIncludeBarcodes.Add(lastMatching.DetailId, new List<PdaLocalBillIncludeBarcode>());
                    detailIncludeBarcodes[lastMatching.DetailId]
                        .Add(new PdaLocalBillIncludeBarcode(inPutPdaBarcode, leftCalcQty));
                }
                else
                {
                    var lastMatching = info.Infos[^1];
                    lastMatching.Qty += leftCalcQty;
                    detailIncludeBarcodes[lastMatching.Detail.DetailId]
                        .Add(new PdaLocalBillIncludeBarcode(inPutPdaBarcode, leftCalcQty));
                }

                leftCalcQty = decimal.Zero;
            }

            // The barcode's scan quantity becomes only what was placed. For example, 30 against a
            // single capacity of 10 without IsOverSourceQty leaves 10.
            pdaBarcode.CalcBarcode.ScanQty = (modifyQty ?? inPutPdaBarcode.Barcode.Qty) - leftCalcQty;
            info.Usable = true;
        }
        catch (Exception ex)
        {
            // Usable stays false. Shares recorded before the failure are kept in
            // info.Infos.
            info.Msg = "匹配发生异常";
            // The failure is written to the console with a timestamp, the message and the stack
            // trace.
            Console.WriteLine($" {DateTime.Now}------匹配发生异常:{ex.Message}");
            Console.WriteLine($" {DateTime.Now}------匹配发生异常:{ex.StackTrace}");
        }

        foreach (var matchingInfo in info.Infos)
        {
            // Each share's detail ScanQty is copied onto the candidate row with the same DetailId.
            // Shares whose row is not among the candidates are skipped.
            var detail = matchingDetails.FirstOrDefault(n => n.DetailId == matchingInfo.Detail.DetailId);
            if (detail is null) continue;
            detail.ScanQty = matchingInfo.Detail.ScanQty;
        }
        #endregion 分摊行

        return info;
    }

    /// <summary>
    /// 根据配置以及扫描的数量计算可加载的数量
    /// </summary>
    /// <returns></returns>
    public virtual decimal GetOverQty(PdaLocalBillDetailBase pdaDetail)
    {
        // Without overcharge, the ceiling is just Qty.
        if (!Config.BillParams.IsOverCharge) return pdaDetail.Qty;
        // The percentage applies to the source quantity, or to Qty when the source quantity is
        // zero. For example, Qty 100, source 80 and In 5% give 4 + 100 = 104. Other operation
        // types get Qty.
        return Config.BillParams.OpType switch
        {
            BarOpType.In => pdaDetail.SourceBillQty == decimal.Zero
                ? pdaDetail.Qty * (pdaDetail.InOverPercent / 100) + pdaDetail.Qty
                : pdaDetail.SourceBillQty * (pdaDetail.InOverPercent / 100) + pdaDetail.Qty,
            BarOpType.Out => pdaDetail.SourceBillQty == decimal.Zero
                ? pdaDetail.Qty * (pdaDetail.OutOverPercent / 100) + pdaDetail.Qty
                : pdaDetail.SourceBillQty * (pdaDetail.OutOverPercent / 100) + pdaDetail.Qty,
            _ => pdaDetail.Qty,
        };
    }

    /// <summary>
    /// 返回没有匹配的明细
    /// </summary>
    /// <remarks>
    /// 细化到匹配没有匹配到的项目
    /// </remarks>
    /// <returns></returns>
    public virtual string NoMatchingDetailMsg(long tranId, PdaLocalBillBarcode localBillBarcode)
    {
        var billData = GetPdaData(tranId);
        List<string> msgList = new();
        Config.BillParams.SummaryOperationFields.ForEach(r =>
        {
            // Each summary field contributes its column description from the barcode with the
            // calculated barcode's value in brackets.
            var value = PdaLocalBillHelper.GetValue(localBillBarcode.CalcBarcode, r.FieldName);
            var name = PdaLocalBillHelper.GetColumnDescription(localBillBarcode.Barcode, r.FieldName);
            msgList.Add($"{name}[{value}]");
        });
        // With two fields the result reads "A[x],B[y]" followed by the no-match text, and with no
        // fields configured it returns an empty string.
        return msgList.Count > 0 ? $"{string.Join(",", msgList)}, 没有匹配的明细行" : "";
    }
}
