/*
 * Holds a PDA local bill's working data per transaction id, merging source documents into it and
 * matching scanned barcodes against its scan lines. SetSourceInfo drops sources already held and
 * validates the rest through GetSourceMatching. It then builds the scan head with
 * SetScanHeadValue, creates scan lines and stores them unless asked only to estimate. ScanBarcode
 * checks warehouse settings and runs MatchingBarcode between overridable before/after hooks, which
 * for stock transfers check and copy the destination area and location. ScanBarcodes does a batch,
 * resolving stock and optional source documents per barcode and replaying the earlier matches if
 * anything throws.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.IE.Core;
using Mapster;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill;

public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
    where TS : BillEntityBase, new()
    where TT : BillEntityBase, new()
    where TSE : EntryEntityBase, new()
    where TTE : EntryEntityBase, new()
{
    /// <summary>
    /// 设置来源信息
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="hands"></param>
    /// <param name="details"></param>
    /// <param name="barcode"></param>
    /// <param name="isEstimate">是否是预估，预估不需要添加原有数据</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="BusinessException"></exception>
    public (List<PdaLocalBillSourceHead>, List<PdaLocalBillSourceDetail>, PdaLocalBillScanHead, List<PdaLocalBillScanDetail>) SetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands, List<PdaLocalBillSourceDetail> details, BdBarcode barcode, bool isEstimate = false)
    {
        // Bill state for this transaction; its source and scan lists are what the new data is
        // checked against and appended to.
        var billData = GetPdaData(tranId);

        // Works on adapted lists, so the removals below leave the caller's lists untouched.
        var headDics = hands.Adapt<List<PdaLocalBillSourceHead>>();
        var detailDics = details.Adapt<List<PdaLocalBillSourceDetail>>();

        List<PdaLocalBillSourceHead> removeHeadDics = new();
        List<PdaLocalBillSourceDetail> removeDetailDics = new();

        #region 过滤掉已经存在的数据

        // A head is already held when its SrcBillId matches a held head; a detail needs SrcBillId,
        // SrcBillEntryId and SrcBillEntrySeq all to match.
        foreach (var headDic in headDics)
        {
            if (billData.SourceHeads.Exists(r => r.SrcBillId == headDic.SrcBillId))
            {
                removeHeadDics.Add(headDic);
            }
        }

        foreach (var detailDic in detailDics)
        {
            if (billData.SourceDetails.Exists(r => r.SrcBillId == detailDic.SrcBillId && r.SrcBillEntryId == detailDic.SrcBillEntryId && r.SrcBillEntrySeq == detailDic.SrcBillEntrySeq))
            {
                removeDetailDics.Add(detailDic);
            }
        }
        // Removals are collected first and applied here because a List cannot be changed while a
        // foreach is enumerating it.
        if (removeHeadDics.Count > 0)
        {
            foreach (var removeHeadDic in removeHeadDics)
            {
                headDics.Remove(removeHeadDic);
            }
        }
        if (removeDetailDics.Count > 0)
        {
            foreach (var removeDetailDic in removeDetailDics)
            {
                detailDics.Remove(removeDetailDic);
            }
        }

        #endregion

        // The hook receives only the heads and details not already held.
        BeforeSetSourceInfo(tranId, headDics, detailDics, barcode);

        // The base GetSourceMatching either throws or returns true, so this all-null tuple comes
        // only from an override returning false; ScanBarcodes checks Item4 for null.
        if (!GetSourceMatching(headDics, billData.SourceHeads, barcode))
        {
            return (null, null, null, null);
        }

        //根据已扫换来源键值，并处理单据抬头选项
        var scanHead = SetScanHeadValue(billData.ScanHead, billData.ScanDetails, headDics, detailDics);
        // One scan line per remaining detail, each given a new string DetailId from YitIdHelper so
        // it can be told apart from lines with the same source keys.
        var scanDetails = detailDics.Adapt<List<PdaLocalBillScanDetail>>();
        scanDetails.ForEach(r => r.DetailId = $"{YitIdHelper.NextId()}");
        //制单返回数据更新结存数量 
        if (Config.BillParams.IsMakeBill)
        {
            // In make-bill mode each line starts with its scanned quantity equal to its full
            // quantity.
            scanDetails.ForEach(r =>
            {
                r[ScanQtyKey] = r.Qty;
                // Both empty and "0" mean no area. Example: bill area "12" and a line area of "0"
                // gives the line area 12 together with the bill's location fields; a line that
                // already has an area keeps it.
                if (!string.IsNullOrEmpty(billData.StockInfo.WhAreaId) && billData.StockInfo.WhAreaId != "0")
                {
                    if (string.IsNullOrEmpty(r.WhAreaId) || r.WhAreaId == "0")
                    {
                        r.WhAreaId = billData.StockInfo.WhAreaId;
                        r.WhAreaNumber = billData.StockInfo.WhAreaNumber;
                        r.WhAreaName = billData.StockInfo.WhAreaName;
                        r.WhLocId = billData.StockInfo.WhLocId;
                        r.WhLocNumber = billData.StockInfo.WhLocNumber;
                        r.WhLocName = billData.StockInfo.WhLocName;
                    }
                }
            });
        }

        // In estimate mode nothing is stored; the caller gets the computed values and decides
        // whether to add them.
        if (!isEstimate)
        {
            billData.SourceHeads.AddRange(headDics);
            billData.SourceDetails.AddRange(detailDics);
            billData.ScanHead = scanHead;
            billData.ScanDetails.AddRange(scanDetails);
        }

        AfterSetSourceInfo(tranId, headDics, detailDics, barcode);

        // Refreshes the display even in estimate mode.
        RefreshShow(tranId);

        // The returned heads and details are only the new ones that survived filtering, not the
        // full bill lists.
        return (headDics, detailDics, scanHead, scanDetails);
    }
    /// <summary>
    /// 初始化条码不一致且不允许不一致 赋值 原始数据
    /// </summary>
    /// <param name="newHeads"></param>
    /// <param name="sourceHeads"></param>
    /// <param name="barcode"></param>
    /// <returns></returns>
    /// <exception cref="BusinessException"></exception>
    public virtual bool GetSourceMatching(List<PdaLocalBillSourceHead> newHeads, List<PdaLocalBillSourceHead> sourceHeads, BdBarcode barcode)
    {
        // First pass: each new head needs a SrcBillId (Pda1027) and must not reuse the SrcBillId
        // of a held head (Pda1018).
        newHeads.ForEach(m =>
        {
            if (string.IsNullOrEmpty(m.SrcBillId))
            {
                throw Oops.Bah(PdaErrorCode.Pda1027);
            }

            sourceHeads.ForEach(r =>
            {
                if (r.SrcBillId.Equals(m.SrcBillId))
                {
                    throw Oops.Bah(PdaErrorCode.Pda1018);
                }
            });
        });

        // Second pass: each new head must agree with every held head on customer, department,
        // workshop and supplier as judged by PdaHelper.IsEquals, otherwise Pda1024. With no held
        // heads, nothing is compared and the heads are accepted.
        newHeads.ForEach(m =>
        {
            sourceHeads.ForEach(r =>
            {
                if (!PdaHelper.IsEquals(r.CustomerId, m.CustomerId)
                 || !PdaHelper.IsEquals(r.DepartmentId, m.DepartmentId)
                 || !PdaHelper.IsEquals(r.WorkShopId, m.WorkShopId)
                 || !PdaHelper.IsEquals(r.SupplierId, m.SupplierId))
                {
                    throw Oops.Bah(PdaErrorCode.Pda1024);
                }
            });
        });

        // Reached whenever no check threw.
        return true;
    }
    /// <summary>
    /// 设置单据的扫描来源键值
    /// </summary>
    /// <param name="scanHead"></param>
    /// <param name="headDics"></param>
    /// <returns></returns>
    public PdaLocalBillScanHead SetScanHeadValue(PdaLocalBillScanHead scanHead, List<PdaLocalBillScanDetail> scanDetails, List<PdaLocalBillSourceHead> sourceHeads, List<PdaLocalBillSourceDetail> sourceDetails)
    {
        PdaLocalBillScanHead result = new PdaLocalBillScanHead();

        // No new heads means the current scan head is returned as is.
        if (sourceHeads == null || sourceHeads.Count <= 0)
        {
            return scanHead;
        }

        // The new head is built from the first source head only; further heads add nothing to it.
        result = sourceHeads[0].Adapt<PdaLocalBillScanHead>();

        // Copies each non-empty current head value into the result only where the source left that
        // key empty. Example: key X is "A" in the scan head; if the source's X is "" the result
        // gets "A", if it is "B" the result keeps "B".
        foreach (var headPair in scanHead)
        {
            string value = headPair.Value?.ToString() ?? "";
            if (!string.IsNullOrEmpty(value))
            {
                string resultValue = result[headPair.Key]?.ToString() ?? "";
                if (string.IsNullOrEmpty(resultValue))
                {
                    result[headPair.Key] = headPair.Value;
                }
            }
        }

        // A date already on the scan head always wins over the source's date.
        if (scanHead.Date != null)
        {
            result.Date = scanHead.Date;
        }

        return result;
    }
    /// <summary>
    /// 设置来源信息前置事件
    /// </summary>
    /// <param name="barcode"></param>
    /// <param name="headDics"></param>
    /// <param name="detailDics"></param>
    public virtual void BeforeSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> headDics, List<PdaLocalBillSourceDetail> detailDics, BdBarcode barcode)
    {
    }
    /// <summary>
    /// 设置来源信息后置事件
    /// </summary>
    /// <param name="hands"></param>
    /// <param name="sourceDetails"></param>
    public virtual void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands, List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode barcode)
    {
    }
    /// <summary>
    /// 处理查找Key值（查出源单）
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="lookupKey"></param>
    /// <returns></returns>
    protected virtual string HandleLookupKey(long tranId, string lookupKey)
    {
        // By default the key is used unchanged.
        return lookupKey;
    }

    /// <summary>
    /// 扫描条码，并进行匹配处理
    /// </summary>
    /// <param name="barcode"></param>
    public virtual void ScanBarcode(long tranId, BdBarcode barcode, decimal? modifyQty = null,Dictionary<string,object>? properties=null, List<PdaLocalBillScanDetail> scanDetails = null)
    {
        var billData = GetPdaData(tranId);
        //获取条码的仓库信息
        bool isEmptyStock = barcode.WhAreaId is null or 0;


        // The bill has a stock when its area id is neither empty nor "0".
        bool isStockValue = !string.IsNullOrEmpty(billData.StockInfo.WhAreaId) && billData.StockInfo.WhAreaId != "0";

        // Unless the mode is NoStock, a barcode carrying no area needs the bill to have one
        // (Pda1017).
        if (Config.BillParams.FirstStockType != FirstStockType.NoStock && isEmptyStock && !isStockValue)
        {
            throw Oops.Bah(PdaErrorCode.Pda1017);
        }

        // Select mode requires a bill area even when the barcode has its own (Pda1020).
        if (!isStockValue && Config.BillParams.FirstStockType == FirstStockType.Select)
        {
            throw Oops.Bah(PdaErrorCode.Pda1020);
        }
             
         

        //处理条码追溯
        GetBarcodeFindSourceInfo(tranId, barcode);

        // With no scan lines, scanning is only allowed when IsOverSourceItem permits items outside
        // the source (Pda1011).
        if (billData.ScanDetails.Count <= 0)
        {
            if (!Config.BillParams.IsOverSourceItem)
            {
                throw Oops.Bah(PdaErrorCode.Pda1011);
            }
        }

        BeforeMatchingBarcode(tranId, barcode);

        //进行匹配处理
        var pdaBarcode = new PdaLocalBillBarcode(barcode, modifyQty??barcode.Qty,properties);

        // When modifyQty is given it replaces the barcode's quantity, both in the wrapper above
        // and in the matching call.
        MatchingBarcode(tranId, pdaBarcode, modifyQty, scanDetails);

        AfterMatchingBarcode(tranId,pdaBarcode);

        RefreshShow(tranId);
    }
    /// <summary>
    /// 扫描条码匹配前置
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    protected virtual void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        // Only stock transfer bills need these destination checks.
        if (typeof(TT) != typeof(StkTransfer))
        {
            return;
        }
        var billData = GetPdaData(tranId);

        // A destination area must be chosen on the scan head before any transfer barcode is
        // matched.
        if (IsEmptyValue(billData.ScanHead["DestWhAreaId"]))
        {
            throw Oops.Bah(L.Text["请先选择调入库区"]);
        }
        // Ids are compared as strings. The same area with a different location is allowed; only
        // the same area and the same location are rejected.
        if ((billData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == billData.StockInfo.WhAreaId)
        {
            if ((billData.ScanHead["DestWhLocId"]?.ToString() ?? "") == billData.StockInfo.WhLocId)
            {
                throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
        }

    }

    /// <summary>
    /// 扫描条码匹配后置
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    protected virtual void AfterMatchingBarcode(long tranId,PdaLocalBillBarcode pdaBarcode)
    {
        // Only stock transfer bills carry destination fields on the barcodes.
        if (typeof(TT) != typeof(StkTransfer))
        {
            return;
        }
        var billData = GetPdaData(tranId);

        // First throws if matching did not put a barcode with this DetailId into BarcodeList.
        var scanBarcode = billData.BarcodeList.First(r=>r.DetailId== pdaBarcode.DetailId);
        var entryBarcodes = new List<PdaLocalBillBarcode>();
        // Gathers every copy of the barcode filed under any scan line, so all of them receive the
        // destination below.
        foreach (var item in billData.DetailIncludeBarcodes)
        {
            foreach (var barcode in item.Value)
            {
                if (barcode.PdaBarcode.DetailId == pdaBarcode.DetailId)
                {
                    entryBarcodes.Add(barcode.PdaBarcode);
                }
            }
        }

        // Destination values come from the scan head at this moment; missing ones become "".
        foreach (var entryBarcode in entryBarcodes)
        {
            entryBarcode.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString()??"";
            entryBarcode.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            entryBarcode.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            entryBarcode.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            entryBarcode.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            entryBarcode.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }
        // The BarcodeList entry gets the same destination as the copies under the scan lines.
        scanBarcode.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        scanBarcode.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        scanBarcode.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        scanBarcode.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
        scanBarcode.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        scanBarcode.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }

    /// <summary>
    /// 扫描转换后的条码列表
    /// </summary>
    /// <param name="barcodes"></param>
    public void ScanBarcodes(long tranId, List<BdBarcode> barcodes, BdContainer container)
    {
        // The adapted barcode list is a snapshot taken before any change; the catch block replays
        // it to restore the earlier matches.
        var lastBillData = GetPdaData(tranId);
        var lastBarcodeList=lastBillData.BarcodeList.Adapt<List<PdaLocalBillBarcode>>();
        try
        {
            // Used only to carry the stock info chosen for the current barcode.
            PdaLocalBillMatchingInfo? matchingInfo=new PdaLocalBillMatchingInfo()
            {

            };
            var pdaBarcodes = new List<PdaLocalBillBarcode>();
            var billData = GetPdaData(tranId);
            foreach (var barcode in barcodes)
            {
                // Each barcode keeps its own quantity and is tied to the container.
                var pdaBarcode = new PdaLocalBillBarcode(barcode, barcode.Qty, null, container);
                pdaBarcodes.Add(pdaBarcode);

                //追加条码的仓库信息处理
                if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
                {
                    // A barcode without an area takes the bill's stock. The flag passed alongside
                    // is true only for the RcvMoveBin operation.
                    matchingInfo.StockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
                    pdaBarcode.SetStockInfo(matchingInfo.StockInfo, Config.BillParams.OpType == BarOpType.RcvMoveBin);
                }
                else
                {
                    //有仓库信息的条码，与当前仓库不一致时按设置取仓库信息
                    var stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();

                    // Compared as "area_location" strings. Example: bill "5_7" against barcode
                    // "5_8" differs, so the settings decide; an equal pair keeps the bill's stock.
                    if (!$"{billData.StockInfo.WhAreaId}_{billData.StockInfo.WhLocId}"
                        .Equals($"{barcode.WhAreaId}_{barcode.WhLocId}"))
                    {
                        //首次优先取流程单据上的仓库
                        if (Config.BillParams.FirstStockType == FirstStockType.OperationBin)
                        {
                            // OperationBin mode looks up the barcode's own area and location in
                            // the database.
                            var whLocInfos = App.GetService<SqlSugarRepository<BdWhLoc>>(ServiceProvider).AsQueryable()
                                .LeftJoin<BdWhArea>((t1, t2) => t2.Id == t1.WhAreaId)
                                .Where((t1, t2) => t2.Id == barcode.WhAreaId && t1.Id == barcode.WhLocId)
                                .Select((t1, t2) => new
                                {
                                    WhAreaId = t2.Id,
                                    WhAreaNumber = t2.Number,
                                    WhAreaName = t2.Name,
                                    WhLocId = t1.Id,
                                    WhLocNumber = t1.Number,
                                    WhLocName = t1.Name
                                }).ToList();

                            var whLocInfo = whLocInfos.FirstOrDefault();
                            // No matching area/location row fails with the "area_location" pair in
                            // the message (Pda1019).
                            if (whLocInfos.Count <= 0)
                            {
                                throw Oops.Bah(PdaErrorCode.Pda1019, $"{barcode.WhAreaId}_{barcode.WhLocId}");
                            }

                            stockInfo.WhAreaId = $"{whLocInfo?.WhAreaId}";
                            stockInfo.WhAreaNumber = whLocInfo?.WhAreaNumber ?? "";
                            stockInfo.WhAreaName = whLocInfo?.WhAreaName ?? "";

                            stockInfo.WhLocId = $"{whLocInfo?.WhLocId}";
                            stockInfo.WhLocNumber = whLocInfo?.WhLocNumber ?? "";
                            stockInfo.WhLocName = whLocInfo?.WhLocName ?? "";

                            // A bill without an area adopts the first such barcode's stock, so
                            // later barcodes in this batch are compared against it.
                            if (string.IsNullOrEmpty(billData.StockInfo.WhAreaId)
                                || billData.StockInfo.WhAreaId.Equals("0"))
                            {
                                billData.StockInfo = stockInfo.Adapt<PdaLocalBillStockInfo>();
                            }
                        }
                        else if (Config.BillParams.FirstStockType == FirstStockType.Select)
                        {
                            // Select mode keeps the bill's chosen stock.
                            stockInfo = billData.StockInfo.Adapt<PdaLocalBillStockInfo>();
                        }
                        else if (Config.BillParams.FirstStockType == FirstStockType.NoStock)
                        {
                            // NoStock mode gives the barcode an empty stock. Any other mode keeps
                            // the bill stock copied above.
                            stockInfo = new PdaLocalBillStockInfo();
                        }
                    }
                    pdaBarcode.SetStockInfo(stockInfo, Config.BillParams.OpType == BarOpType.RcvMoveBin);

                    matchingInfo.StockInfo = stockInfo;
                }

                // The same list object as billData.ScanDetails, so AddRange below adds to the
                // bill's own scan lines.
                var scanDetails = billData.ScanDetails;
                //通过发现条码反查明细信息
                if ((pdaBarcode.Barcode.SrcBillId is not null and not 0
                     && (pdaBarcode.Barcode.SrcBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey)
                     && Config.BillParams.IsScanBarcodeFindSource)
                    ||
                    (pdaBarcode.Barcode.LastExecBillId is not null and not 0
                     && (pdaBarcode.Barcode.LastExecBillKey ?? "").Equals(Config.BillSchema.BillLink.SourceKey)
                     && Config.BillParams.IsScanBarcodeFindSource))
                {
                    // Uses the source bill id when present, otherwise the last executed bill id.
                    var lookUpId = (pdaBarcode.Barcode.SrcBillId == null || pdaBarcode.Barcode.SrcBillId == 0) ? pdaBarcode.Barcode.LastExecBillId : pdaBarcode.Barcode.SrcBillId;
                    // Loads the referenced bill for this model's Key, waiting synchronously on the
                    // task's Result.
                    var billInfo = CreateDetail(new PdaLocalBillLookSelectInput()
                    {
                        Key = Key,
                        Id = $"{lookUpId}",
                        TranId = tranId
                    }, false).Result;

                    // Only a looked-up bill that has detail lines is merged.
                    if (billInfo.Item2 != null && billInfo.Item2.Count > 0)
                    {
                        var headDics = new List<PdaLocalBillSourceHead>() { billInfo.Item1 };

                        // Called in estimate mode, so the looked-up source is not stored by the
                        // call itself; the returned source and scan lines are added to the bill
                        // data below.
                        var reacquireSourceInfo = SetSourceInfo(tranId, headDics, billInfo.Item2, pdaBarcode.Barcode, true);
                        // Item4 is null when GetSourceMatching returned false; then nothing is
                        // added.
                        if (reacquireSourceInfo.Item4 != null)
                        {
                            scanDetails.AddRange(reacquireSourceInfo.Item4);
                            billData.SourceHeads.AddRange(reacquireSourceInfo.Item1);
                            billData.SourceDetails.AddRange(reacquireSourceInfo.Item2);
                        }
                    }
                }
            }

            // Runs before any barcode of the batch is matched, so a rejection here leaves all
            // barcode matches unchanged.
            if (lastBillData.ScanDetails.Count <= 0)
            {
                if (!Config.BillParams.IsOverSourceItem)
                {
                    throw Oops.Bah(PdaErrorCode.Pda1011);
                }
            }

            // Matching starts only after every barcode has its stock and any source lines, so each
            // match sees the whole batch's sources.
            foreach (var pdaBarcode in pdaBarcodes)
            {
                MatchingBarcode(tranId, pdaBarcode);
            }
            RefreshShow(tranId);
        }
        catch (Exception)
        {
            // Rollback clears every barcode link and zeroes scanned quantities, then replays the
            // snapshot with each barcode's earlier ScanQty before rethrowing the original
            // exception.
            lastBillData.BarcodeList.Clear();
            lastBillData.DetailIncludeBarcodes.Clear();
            lastBillData.ScanDetails.ForEach(r => r.ScanQty = 0);

            foreach (var pdaBarcode in lastBarcodeList)
            {
                MatchingBarcode(tranId, pdaBarcode,pdaBarcode.CalcBarcode.ScanQty);
            }
            throw;
        }
    }
}
