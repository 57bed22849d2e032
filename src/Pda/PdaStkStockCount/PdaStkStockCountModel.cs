/*
 * Runs one handheld stock-count session against a stock count record. The user first picks an open
 * count and can also pick a warehouse area and location. Scanned labels are then matched onto the
 * count's lines, and the per-line label quantities are submitted at the end. All session state
 * sits in the object returned by GetPdaData(tranId). Each action that changes it ends in
 * RefreshShow, which rebuilds the display object and saves the session through DataCacheService.
 * Scans go through the operations registered by Initialization, in that order, until one reports a
 * result. If Initialization has not run, the list is empty and every scan fails with Pda1013.
 * Separately, SubmitReturnData rewrites a label's quantity and returns a print preview as Base64
 * page images.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.PdaStkStockCount.Dto;
using Lanvirex.Application.Pda.PdaStkStockCount.Scan;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.Pda.PdaStkStockCount;

/// <summary>
/// Handheld model for stock counting, keyed "StkStockCount". Show and data types are the count's
/// display and session classes.
/// </summary>
public class PdaStkStockCountModel : PdaModelBillBase<PdaStkStockCountShow, PdaStkStockCountData>
{
    /// <summary>
    /// Resolved from ServiceProvider on every access. Change&lt;T&gt;() on it reaches the area,
    /// location, label and log tables used below.
    /// </summary>
    protected SqlSugarRepository<StkStockCount> Rep =>
        Furion.App.GetService<SqlSugarRepository<StkStockCount>>(ServiceProvider);

    /// <summary>
    /// Used as the page size for both paginations and as the row limit of the lookups, so each list
    /// returns at most 50 rows.
    /// </summary>
    protected int Take { get; } = 50;

    /// <summary>
    /// When true, a label with no matching line gets a new line appended to the session instead of
    /// failing with Pda1016.
    /// </summary>
    public virtual bool IsOverSourceItem { get; set; } = true;

    /// <summary>
    /// When true, quantity beyond the open quantity of the matched lines is added to the last
    /// matched line. When false, that remainder raises Pda1016. The up-front check in
    /// MatchingBarcode runs only when both flags are false.
    /// </summary>
    public virtual bool IsOverSourceQty { get; set; } = true;
    
    /// <summary>
    /// Key
    /// </summary>
    public override string Key { get; } = "StkStockCount";

    /// <summary>
    /// 单据接口
    /// </summary>
    public override IPdaSchema BillSchema { get; } = new PdaSchema();

    /// <summary>
    /// 汇总单据字段
    /// </summary>
    public virtual List<string> SummaryBillFields { get; } = new List<string>()
    {
        nameof(PdaLocalBillCalcBarcode.MaterialId),
        nameof(PdaLocalBillCalcBarcode.WhAreaId),
        nameof(PdaLocalBillCalcBarcode.WhLocId),
        nameof(PdaLocalBillCalcBarcode.BatchNo),
        nameof(PdaLocalBillCalcBarcode.ProduceDate),
        nameof(PdaLocalBillCalcBarcode.ExpiryDate),
        nameof(PdaLocalBillCalcBarcode.AuxPropValueId),
        nameof(PdaLocalBillCalcBarcode.UnitId),
    };

    /// <summary>
    /// 针对扫描二维码类型操作方式
    /// </summary>
    protected virtual List<IPdaLocalBillScanBarcodeOperation> ScanBarcodeOperations { get; set; } = new();

    /// <summary>
    /// Only passes the provider to the base; the scan operations are added later by Initialization.
    /// </summary>
    public PdaStkStockCountModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Order matters: ScanBarcode stops at the first operation that sets IsResult. A package match
    /// therefore wins over label, source and location handling.
    /// </summary>
    public override void Initialization()
    {
        //按包装
        ScanBarcodeOperations.Add(Furion.App.GetService<PdaStkStockCountPackageOperation>(ServiceProvider));
        //按标签
        ScanBarcodeOperations.Add(Furion.App.GetService<PdaStkStockCountBarcodeOperation>(ServiceProvider));
        //按来源
        ScanBarcodeOperations.Add(Furion.App.GetService<PdaStkStockCountSourceOperation>(ServiceProvider));
        //按仓位
        ScanBarcodeOperations.Add(Furion.App.GetService<PdaStkStockCountStockOperation>(ServiceProvider));
    }

    public override void RefreshShow(long tranId)
    {
        // Session data and display object share the same tranId, and the display is rebuilt in
        // place from the data on each call.
        var pdaData = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        show.SourceBill = pdaData.StkStockCount?.BillNo;
        // Caption has the form "[area]location" and is empty until a location has been chosen
        // through the StockInfo lookup.
        show.StockCaption = pdaData.StockInfo == null
            ? ""
            : $"[{pdaData.StockInfo?.WhAreaName}]{pdaData.StockInfo?.WhLocName}";
        
        show.Details.Clear();
        // The lines are an in-memory list, so this is LINQ to objects and the StringComparison
        // overloads below work.
        var query = pdaData.StkStockCountEntries.AsQueryable();
        if (!string.IsNullOrEmpty(pdaData.DetailPagination.SearchValue))
        {
            // Free-text search on material number, material name or batch number, ignoring case. A
            // null material or batch compares as an empty string.
            query = query.Where(r =>
                (r.Entry.Material == null ? "" : r.Entry.Material.Number + "").Contains(pdaData.DetailPagination.SearchValue,
                    StringComparison.OrdinalIgnoreCase) ||
                (r.Entry.Material == null ? "" : (r.Entry.Material.Name)).Contains(pdaData.DetailPagination.SearchValue,
                    StringComparison.OrdinalIgnoreCase) ||
                (r.Entry.BatchNo + "").Contains(pdaData.DetailPagination.SearchValue, StringComparison.OrdinalIgnoreCase)
            );
        }

        // Only lines that hold at least one label are listed, so untouched count lines stay hidden
        // and are not counted in Total.
        query = query.Where(r => r.IncludeBarcodes.Count > 0);
        
        var total = query.Count();
        // Page is 1-based. Page 3 with size 50 skips 100 lines. A page of 0 gives a negative skip,
        // which LINQ treats as skipping nothing.
        var list = query.Skip((pdaData.DetailPagination.Page - 1) * pdaData.DetailPagination.PageSize)
            .Take(pdaData.DetailPagination.PageSize)
            .ToList();
        pdaData.DetailPagination.Total = total;
        show.DetailPagination = pdaData.DetailPagination;
        list.ForEach(r =>
        {
            decimal diffQty = default;
            // Scanned quantity against what is still open on the line. Example: book 10, already
            // counted 3, scanned 5 gives 5 - 7 = -2, so two units are still missing.
            diffQty = r.ScanQty - (r.Entry.AcctQty - r.Entry.CountQty);
            show.Details.Add(new PdaStkStockCountDetailShowInfo()
            {
                Properties = null,
                DetailId = r.DetailId,
                Title = $"[{r.Entry.Material?.Number}]{r.Entry.Material?.Name}",
                SubTitle = L.Text["批号: {0}\r\n库区库位: {1}[{2}]", r.Entry.BatchNo, r.Entry.WhArea?.Name, r.Entry.WhLoc?.Name],
                ScanQty = r.ScanQty,
                Qty = r.Entry.AcctQty,
                IsNew = false,
                IncludeBarcodes = null,
                CheckQty = r.Entry.CountQty,
                DiffQty = diffQty,
                BarcodeCount = r.IncludeBarcodes.Count,
            });
        });

        // The totals cover every line, not just the filtered page, so they do not change while
        // paging or searching.
        show.Summary.Qty = pdaData.StkStockCountEntries.Sum(r => r.Entry.AcctQty);
        show.Summary.CheckQty = pdaData.StkStockCountEntries.Sum(r => r.Entry.CountQty);
        show.Summary.ScanQty = pdaData.StkStockCountEntries.Sum(r => r.ScanQty);
        // Gain adds only the positive part per line. Example: book 10, counted 3, scanned 9 gives
        // 3 + 9 - 10 = 2 gain and 0 loss. The loss sum mirrors this, so a line never adds to both.
        show.Summary.ProfitQty =
            pdaData.StkStockCountEntries.Sum(r => r.Entry.CountQty + r.ScanQty - r.Entry.AcctQty > 0
                ? r.Entry.CountQty + r.ScanQty - r.Entry.AcctQty
                : 0);
        show.Summary.LoseQty =
            pdaData.StkStockCountEntries.Sum(r => r.Entry.AcctQty - r.Entry.CountQty - r.ScanQty > 0
                ? r.Entry.AcctQty - r.Entry.CountQty - r.ScanQty
                : 0);
        // Counts every scanned label in the session, not only those on the current page.
        show.ScanBarcodeCount = pdaData.Barcodes.Count;
        // Reset on each refresh and filled only when a label search has been set. Otherwise it
        // stays empty and BarcodePagination is left as it was.
        show.Barcodes = new();

        if (!string.IsNullOrEmpty(pdaData.BarcodePagination.SearchValue))
        {
            // Unlike the line search, this value is itself JSON carrying a line DetailId and a
            // text filter. SelectFieldDataSearchBarcode stores it unchanged.
            var barcodeInput =
                Newtonsoft.Json.JsonConvert.DeserializeObject<PdaStkStockCountShowBarcodeInput>(
                    pdaData.BarcodePagination.SearchValue);
            var query1 = pdaData.Barcodes.AsQueryable();
            if (!string.IsNullOrEmpty(barcodeInput.DetailId))
            {
                // First throws if no line has that DetailId. The kept ids are the DetailIds of the
                // copies on that line, compared with each scanned label's DetailId, which narrows
                // the list to that line's labels.
                var includes = pdaData.StkStockCountEntries.First(r => r.DetailId == barcodeInput.DetailId)
                    .IncludeBarcodes.Select(r => r.DetailId).ToList();
                query1 = query1.Where(r => includes.Contains(r.DetailId));
            }

            if (!string.IsNullOrEmpty(barcodeInput.SearchValue))
            {
                // Plain string Contains, so this filter is case-sensitive, unlike the line search.
                query1 = query1.Where(r => r.Barcode.Barcode.Contains(barcodeInput.SearchValue));
            }

            var total1 = query1.Count();
            query1.Skip((pdaData.BarcodePagination.Page - 1) * pdaData.BarcodePagination.PageSize)
                .Take(pdaData.BarcodePagination.PageSize)
                .ToList()
                .ForEach(r =>
                {
                    // Skip and Take follow the same 1-based rule as the line list.
                    show.Barcodes!.Add(new PdaBarcodeShowInfo()
                    {
                        Properties = null,
                        DetailId = r.DetailId,
                        BarcodeId = r.Barcode.Id.ToString() ?? "",
                        Title = r.Barcode.Barcode ?? "",
                        SubTitle = r.Barcode.Material.Name,
                        Value = $"数量:{r.CalcBarcode.ScanQty:0.######}/{r.Barcode.Qty.ToString("0.######")}",
                        StockKey = r.CalcBarcode.WhAreaId + "_" + r.CalcBarcode.WhLocId,
                        StockValue = r.CalcBarcode.WhArea?.Name + "[" + r.CalcBarcode.WhLoc?.Name + "]" ,
                        ScanQty = $"{r.CalcBarcode.ScanQty:0.######}",
                        Qty = $"{r.Barcode.Qty:0.######}",
                    });
                });
            pdaData.BarcodePagination.Total = total1;
            show.BarcodePagination = pdaData.BarcodePagination;
        }

        // Saves the session under Key and tranId so the next request sees the changes made by this
        // action.
        DataCacheService.SaveRedis(Key, tranId);
    }

    /// <summary>
    /// 单据初始化操作
    /// </summary>
    /// <param name="pdaData"></param>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // Both lists start on page 1 with no search and a page size of Take.
        var data = (PdaStkStockCountData)pdaData;
        data.DetailPagination = new PdaApiPagination()
        {
            Page = 1,
            Total = 0,
            PageSize = Take,
            SearchValue = ""
        };
        // Kept separate from the line pagination so paging labels does not move the line list.
        data.BarcodePagination = new PdaApiPagination()
        {
            Page = 1,
            Total = 0,
            PageSize = Take,
            SearchValue = ""
        };
    }

    /// <summary>
    /// 查询Lookup数据
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="lookupValue"></param>
    /// <returns></returns>
    public virtual async Task<List<PdaLookupOutput>> LookupQuerySourceInfo(long tranId, string lookupValue)
    {
        //加载盘点单
        var list = await Rep.AsQueryable()
            .Where(r => r.StockCountStatus == StockCountStatus.盘点中 && r.BillType == "JTPD")
            .WhereIF(!string.IsNullOrEmpty(lookupValue),
                r => r.Name.Contains(lookupValue) || r.BillNo.Contains(lookupValue))
            .OrderByDescending(x => x.CreateTime).Take(Take).ToListAsync();

        // The query above returns at most Take count records in status 盘点中 with the given bill
        // type, newest first, optionally filtered by name or bill number.
        var outputs = new List<PdaLookupOutput>();

        list.ForEach(r =>
        {
            // Key is the record id, which SelectLookupDataSourceInfo parses back. SubTitle is the
            // approval date as yyyy-MM-dd, or empty when not approved.
            outputs.Add(new PdaLookupOutput()
            {
                Key = r.Id.ToString() ?? "",
                Title = $"[{r.BillNo}]{r.Name}",
                SubTitle = r.ApproveTime == null ? "" : r.ApproveTime.Value.ToString("yyyy-MM-dd")
            });
        });

        // An empty list is returned when nothing matches.
        return outputs;
    }

    /// <summary>
    /// Offers area and location pairs limited to the areas listed on the chosen count, so a count
    /// must be selected first.
    /// </summary>
    private async Task<List<PdaLookupOutput>> LookupQueryStockInfo(long tranId, string lookupValue)
    {
        var pdaData = GetPdaData(tranId);
        // Fails when either no count is loaded or the count lists no areas.
        if (pdaData.StkStockCountStockEntries.Count == 0 || pdaData.StkStockCount == null)
        {
            throw Oops.Bah(L.Text["请先选择盘点单"]);
        }

        // Area ids come from the count's area entries stored by SelectLookupDataSourceInfo.
        var ids = pdaData.StkStockCountStockEntries.Select(r => r.WhAreaId).ToList();

        // Joins each area to its locations, giving one row per area-location pair. The text filter
        // matches the number or name of either side.
        var list = await Rep.Change<BdWhArea>().AsQueryable()
            .LeftJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
            .Where((t1, t2) => ids.Contains(t1.Id))
            .WhereIF(!string.IsNullOrEmpty(lookupValue), (t1, t2) => t1.Number.Contains(lookupValue) ||
                                                                     t1.Name.Contains(lookupValue) ||
                                                                     t2.Number.Contains(lookupValue) ||
                                                                     t2.Name.Contains(lookupValue)
            ).Select((t1, t2) => new { t1, t2 }).Take(Take).ToListAsync();

        var outputs = new List<PdaLookupOutput>();

        list.ForEach(r =>
        {
            // Key "areaId__locId" uses a double underscore and is split by
            // SelectLookupDataStockInfo. Example: area 5, location 7 gives "5__7".
            outputs.Add(new PdaLookupOutput()
            {
                Key = $"{r.t1.Id}__{r.t2.Id}",
                Title = $"[{r.t1.Number}]{r.t1.Name}",
                SubTitle = $"[{r.t2.Number}]{r.t2.Name}"
            });
        });

        return outputs;
    }

    /// <summary>
    /// 选了值
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="valueKey"></param>
    public async Task SelectLookupDataStockInfo(long tranId, string valueKey)
    {
        // Example: "5__7" yields ["5","7"]. Parts beyond the second are ignored.
        var info = valueKey.Split("__");
        if (info.Length < 2)
        {
            throw Oops.Bah(L.Text["格式不正确"]);
        }

        // Convert.ToInt64 throws FormatException when a part is not a number.
        long stockId = Convert.ToInt64(info[0]);
        long stockLocId = Convert.ToInt64(info[1]);

        // The join condition also requires that the location belongs to the area, so a mismatched
        // pair finds nothing and fails below.
        var data = await Rep.Change<BdWhArea>().AsQueryable()
            .LeftJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
            .Where((t1, t2) => t1.Id == stockId && t2.Id == stockLocId)
            .Select((t1, t2) => new { t1, t2 })
            .Take(Take).FirstAsync();

        if (data == null)
        {
            throw Oops.Bah(L.Text["找不到[{0}]仓库仓位", valueKey]);
        }

        var pdaData = GetPdaData(tranId);
        // Ids are kept as strings. In this class the stored info feeds the location caption built
        // in RefreshShow.
        pdaData.StockInfo = new()
        {
            Properties = null,
            WhAreaId = data.t1.Id.ToString() ?? "",
            WhAreaNumber = data.t1.Number,
            WhAreaName = data.t1.Name,
            WhLocId = data.t2.Id.ToString() ?? "",
            WhLocNumber = data.t2.Number,
            WhLocName = data.t2.Name,
        };
    }

    /// <summary>
    /// 选了值
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="valueKey"></param>
    public virtual async Task SelectLookupDataSourceInfo(long tranId, string valueKey)
    {
        // valueKey is the record id produced by LookupQuerySourceInfo.
        long id = Convert.ToInt64(valueKey);
        // The same status and type filter as the lookup applies, so a count that left that status
        // in the meantime is not loaded. IncludeNavCol loads the entry lists used below.
        var stkStockCount = await Rep.AsQueryable()
            .Where(r => r.StockCountStatus == StockCountStatus.盘点中 && r.BillType == "JTPD").Where(r => r.Id == id)
            .IncludeNavCol()
            .Take(Take).FirstAsync();

        var pdaData = GetPdaData(tranId);
        pdaData.StkStockCount = stkStockCount;
        // Replaces the session lines with one wrapper per count entry, each with a fresh DetailId,
        // zero scanned quantity and no labels.
        pdaData.StkStockCountEntries.Clear();
        stkStockCount.Entries.ForEach(r =>
        {
            pdaData.StkStockCountEntries.Add(new()
            {
                DetailId = $"{Yitter.IdGenerator.YitIdHelper.NextId()}",
                IsNew = false,
                Entry = r,
                ScanQty = 0,
                IncludeBarcodes = new()
            });
        });
        // The count's area entries are kept as they are. LookupQueryStockInfo restricts its areas
        // to them.
        pdaData.StkStockCountStockEntries = stkStockCount.WhAreaEntries;
    }

    /// <summary>
    /// 查询页面数据
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldValue"></param>
    private void SelectFieldDataSearchDetail(long tranId, string fieldValue)
    {
        // Only page and search text are stored. The list is rebuilt by the RefreshShow that
        // SelectFieldData calls afterwards.
        var input = Newtonsoft.Json.JsonConvert.DeserializeObject<PdaStkStockCountPaginationInput>(fieldValue);
        var pdaData = GetPdaData(tranId);
        pdaData.DetailPagination.Page = input.PageIndex;
        pdaData.DetailPagination.SearchValue = input.SearchValue;
    }

    /// <summary>
    /// 查询页面数据
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldValue"></param>
    private void SelectFieldDataSearchBarcode(long tranId, string fieldValue)
    {
        // SearchValue must be the JSON text that RefreshShow parses for the label list.
        var input = Newtonsoft.Json.JsonConvert.DeserializeObject<PdaStkStockCountPaginationInput>(fieldValue);
        var pdaData = GetPdaData(tranId);
        pdaData.BarcodePagination.Page = input.PageIndex;
        pdaData.BarcodePagination.SearchValue = input.SearchValue;
    }

    /// <summary>
    /// 删除扫描标签
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="detailId"></param>
    public void DeleteDataDeleteBarcode(long tranId, string detailId)
    {
        var pdaData = GetPdaData(tranId);
        // detailId is the scanned label's DetailId as shown in the label list.
        var removeBarcode = pdaData.Barcodes.FirstOrDefault(r => r.DetailId == detailId);
        if (removeBarcode == null)
        {
            // Pda1029 carries the id that was not found.
            throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
        }

        //有包装的情况下需要全部删除
        List<PdaLocalBillBarcode> tmpPdaBarcodes = new();
        // A label without a container (ContainerId 0) is removed alone. Otherwise every label
        // sharing its container goes too. Example: labels A and B in container 12 and C loose;
        // deleting A keeps only C.
        pdaData.Barcodes.ForEach(b =>
        {
            if (removeBarcode.ContainerId == 0)
            {
                if (b.DetailId != detailId)
                {
                    tmpPdaBarcodes.Add(b);
                }
            }
            else
            {
                if (b.ContainerId != removeBarcode.ContainerId)
                {
                    tmpPdaBarcodes.Add(b);
                }
            }
        });

        // All line quantities are cleared and the kept labels are matched again from scratch.
        // Matching is order dependent and overflow is attached to the last line, so subtracting
        // one label cannot be done in place. Each kept label's whole scanned quantity
        // (CalcBarcode.ScanQty) is split again.
        pdaData.Barcodes.Clear();
        // Every line, including lines added for unmatched labels, keeps its DetailId but drops its
        // quantity and label copies.
        pdaData.StkStockCountEntries.ForEach(r =>
        {
            r.ScanQty = 0;
            r.IncludeBarcodes.Clear();
        });
        // Kept labels are matched again in their original scan order, and MatchingBarcode adds
        // each one back to Barcodes.
        foreach (var b in tmpPdaBarcodes)
        {
            MatchingBarcode(tranId, b);
        }
    }

    /// <summary>
    /// 匹配分录
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="pdaBarcode"></param>
    public void MatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
    {
        // Matching uses the label's computed data (CalcBarcode), not the raw label record.
        var pdaData = GetPdaData(tranId);
        //进行分录匹配
        List<string> matchingValues = new();
        // SummaryBillFields is virtual. The "BarcodeId" branch lets an override match on the label
        // id itself.
        foreach (var field in SummaryBillFields)
        {
            if (field == "BarcodeId")
            {
                matchingValues.Add($"{pdaBarcode.Barcode.Id}");
                continue;
            }

            // A null value becomes an empty string in the interpolation, so it only matches a line
            // whose value is null or empty too.
            var value = pdaBarcode.CalcBarcode.GetPropertyValue(field);
            matchingValues.Add($"{value}");
        }

        // Example key for material 1001, area 5, location 7, batch B01: "1001|5|7|B01|…",
        // continued in SummaryBillFields order.
        string keyValue = string.Join("|", matchingValues);
        //一次可能相同的来源可能点了多次,比如按来源-》非本仓库-》特殊调拨-》输入自己仓库
        var details = pdaData.StkStockCountEntries.Where(r =>
        {
            // Each line builds the same key from its entry. Matching is exact string equality, so
            // values must format identically on both sides.
            List<string> values = new();
            foreach (var field in SummaryBillFields)
            {
                var value = r.Entry.GetPropertyValue(field);
                values.Add($"{value}");
            }

            return string.Join("|", values.ToArray()) == keyValue;
        }).ToList();
        //如果找不到,得看看是否自动新增
        if (details.Count <= 0)
        {
            // No matching line and new lines are not allowed.
            if (!IsOverSourceItem)
            {
                //找不到分录
                throw Oops.Bah(PdaErrorCode.Pda1016);
            }

            // The new line takes its key values and names from the label and has zero book and
            // counted quantity. Its open quantity is therefore 0, and the whole scan lands on it
            // as overflow below.
            StkStockCountEntry newSummary = new()
            {
                EntryId = 0,
                Id = pdaData.StkStockCount.Id,
                Seq = 0,
                EsEntryId = null,
                MaterialId = Convert.ToInt64(pdaBarcode.CalcBarcode.MaterialId),
                Material = new()
                {
                    Id = Convert.ToInt64(pdaBarcode.CalcBarcode.MaterialId),
                    Number = pdaBarcode.CalcBarcode.Material.Number,
                    Name = pdaBarcode.CalcBarcode.Material.Name
                },
                WhAreaId = Convert.ToInt64(pdaBarcode.CalcBarcode.WhAreaId),
                WhArea = new()
                {
                    Id = Convert.ToInt64(pdaBarcode.CalcBarcode.WhAreaId),
                    Number = pdaBarcode.CalcBarcode.WhArea.Number,
                    Name = pdaBarcode.CalcBarcode.WhArea.Name
                },
                WhLocId = Convert.ToInt64(pdaBarcode.CalcBarcode.WhLocId),
                WhLoc = new()
                {
                    Id = Convert.ToInt64(pdaBarcode.CalcBarcode.WhLocId),
                    Number = pdaBarcode.CalcBarcode.WhLoc.Number,
                    Name = pdaBarcode.CalcBarcode.WhLoc.Name
                },
                UnitId = Convert.ToInt64(pdaBarcode.CalcBarcode.UnitId),
                Unit = new()
                {
                    Id = Convert.ToInt64(pdaBarcode.CalcBarcode.UnitId),
                    Number = pdaBarcode.CalcBarcode.Unit.Number,
                    Name = pdaBarcode.CalcBarcode.Unit.Name
                },
                BatchNo = pdaBarcode.CalcBarcode.BatchNo,
                ProduceDate = pdaBarcode.CalcBarcode.ProduceDate,
                ExpiryDate = pdaBarcode.CalcBarcode.ExpiryDate,
                AcctQty = 0,
                CountQty = 0,
                GainQty = 0,
                LossQty = 0,
                IsSystem = false,
            };
            // IsNew marks the line as created during the session. The fresh DetailId lets the
            // label list filter by it.
            PdaStkStockCountEntry pdaSmEntry = new()
            {
                DetailId = $"{Yitter.IdGenerator.YitIdHelper.NextId()}",
                IsNew = true,
                Entry = newSummary,
                ScanQty = 0,
                IncludeBarcodes = new(),
            };
            pdaData.StkStockCountEntries.Add(pdaSmEntry);
            // Added to details as well, so the spreading steps below see it as the only match.
            details.Add(pdaSmEntry);
        }

        decimal toScanQty = pdaBarcode.CalcBarcode.ScanQty;

        //禁止超出,所以先检验是否可以匹配上,这时候来源和来源关系才能匹配
        if (!IsOverSourceItem && !IsOverSourceQty)
        {
            foreach (var summaryBill in details)
            {
                //获取剩余可用数量
                var usableQty = summaryBill.Entry.AcctQty - summaryBill.Entry.CountQty - summaryBill.ScanQty;
                //实扫减掉未处理的
                toScanQty -= usableQty;
            }

            //禁止超理源
            if (toScanQty > 0)
            {
                throw Oops.Bah(PdaErrorCode.Pda1014);
            }
        }

        //开始累加
        toScanQty = pdaBarcode.CalcBarcode.ScanQty;
        // Spread the scanned quantity over the matched lines in list order, filling each up to its
        // open quantity. Example: the label has 10 and two lines are open for 4 and 8. The first
        // line takes 4 and the second takes 6. Each line gets its own copy of the label holding
        // its share; the label itself keeps its whole scanned quantity.
        foreach (var summaryBill in details)
        {
            // Stops once the label is fully placed, so later lines keep their quantity.
            if (toScanQty <= 0)
            {
                break;
            }

            //获取剩余可用数量
            var usableQty = summaryBill.Entry.AcctQty - summaryBill.Entry.CountQty - summaryBill.ScanQty;
            // Full or overfilled lines take nothing here, though the last one can still take
            // overflow below.
            if (usableQty <= 0)
            {
                continue;
            }

            decimal scanQty;
            if (toScanQty > usableQty)
            {
                scanQty = usableQty;
                // Fills the line exactly to its open quantity. This is the same as adding
                // usableQty.
                summaryBill.ScanQty = summaryBill.Entry.AcctQty - summaryBill.Entry.CountQty;
                toScanQty -= usableQty;
            }
            else
            {
                scanQty = toScanQty;
                summaryBill.ScanQty += toScanQty;
                toScanQty = 0;
            }

            // Records this line's share. The overflow step looks it up again by the label's
            // DetailId.
            summaryBill.IncludeBarcodes.Add(new PdaLocalBillIncludeBarcode(pdaBarcode, scanQty).PdaBarcode);
        }

        // Remainder left after every matched line is full.
        if (toScanQty > 0)
        {
            //允许超数量
            if (IsOverSourceQty)
            {
                //之前涉及过,追加
                //如果扫描的数量大于剩余量,数量会增加,超出的数量加到最后一个匹配到的分录上
                //保证流程能够走,不然部分数量会丢失
                var detail = details[^1];
                detail.ScanQty += toScanQty;
                //之前可能是整包扫描,然后用单条扫描
                if (detail.IncludeBarcodes.FirstOrDefault(r => r.DetailId == pdaBarcode.DetailId) == null)
                {
                    detail.IncludeBarcodes.Add(new PdaLocalBillIncludeBarcode(pdaBarcode, toScanQty).PdaBarcode);
                }
                else //整包扫被部份满足,从包扩数量里面增加
                {
                    detail.IncludeBarcodes.First(r => r.DetailId == pdaBarcode.DetailId).CalcBarcode.ScanQty += toScanQty;
                }
            }
            else
            {
                //理应不会到这里,因为若是不呀占用哪里都不会改变
                throw Oops.Bah(PdaErrorCode.Pda1016);
            }
        }

        // The label joins the session list only after its quantity has been placed on lines.
        pdaData.Barcodes.Add(pdaBarcode);
    }

    /// <summary>
    /// Builds the submission from the session lines, writes a log and hands it to
    /// StkStockCountService.
    /// </summary>
    private async Task SubmitBill(long tranId, object? submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);
        // Nothing is submitted while no label has been scanned.
        if (pdaData.Barcodes.Count == 0)
        {
            throw Oops.Bah(L.Text["没有提交数据"]);
        }

        // Resolved per call from the same provider as the repository.
        var service = Furion.App.GetService<StkStockCountService>(ServiceProvider);

        //先转成提交的数据
        List<StkStockCountSubmitDetail> details = new();
        pdaData.StkStockCountEntries.ForEach(r =>
        {
            // Lines without labels are left out of the submission. Each submitted line lists its
            // labels with their share on that line.
            if (r.IncludeBarcodes.Count == 0)
            {
                return;
            }

            // Lines created during the session still carry EntryId 0 here.
            StkStockCountSubmitDetail detail = new()
            {
                StockCountEntryId = r.Entry.EntryId,
                WhAreaId = r.Entry.WhAreaId,
                WhLocId = r.Entry.WhLocId,
                DetailInfos = new()
            };
            // One row per label copy, with that copy's share. A label spread over two lines
            // appears twice with different quantities.
            r.IncludeBarcodes.ForEach(b =>
            {
                detail.DetailInfos.Add(new StkStockCountSubmitDetailInfo()
                {
                    BarcodeId = b.Barcode.Id,
                    Qty = b.CalcBarcode.ScanQty
                });
            });
            details.Add(detail);
        });

        // Identified by the loaded count's id and this session's tranId.
        StkStockCountSubmitInput submitStockCountData = new()
        {
            StockCountId = pdaData.StkStockCount.Id,
            TranId = tranId,
            Details = details
        };
        // The log stores the exact JSON sent to the service, under the count's id and bill number.
        var saveLog = new PdaSaveBillLog()
        {
            TranId = tranId,
            SourceKey = "StkStockCount",
            TargetKey = "StkStockCount",
            TargetBillId = pdaData.StkStockCount.Id.ToString() ?? "",
            TargetBillNo = pdaData.StkStockCount.BillNo,
            Result = Newtonsoft.Json.JsonConvert.SerializeObject(submitStockCountData),
            Extra1 = null,
            Extra2 = null,
            Extra3 = null
        };

        // Written before the service call, so the log row exists even if Submit then throws.
        await Rep.Change<PdaSaveBillLog>().InsertAsync(saveLog);
        await service.Submit(submitStockCountData);
        // Only the waiting list is cleared. Lines and labels remain in the session.
        pdaData.WaitingConfirmBarcodes.Clear();
    }

    /// <summary>
    /// 扫描标签
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    /// <param name="isRepeat"></param>
    /// <param name="ext"></param>
    public override Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject? ext)
    {
        // The barcode argument is JSON, not raw label text. Invalid JSON throws from the
        // serializer, while a null result is reported with the scanned text.
        var scanInput = Newtonsoft.Json.JsonConvert.DeserializeObject<PdaStkStockCountScanBarcodeInput>(barcode);
        if (scanInput == null)
        {
            throw Oops.Bah(L.Text["扫描的内容有误[{0}]", barcode]);
        }

        var pdaData = GetPdaData(tranId);
        // Scanning the bill number of the count already loaded is rejected rather than treated as
        // a label.
        if (pdaData.StkStockCount != null && !string.IsNullOrWhiteSpace(pdaData.StkStockCount.BillNo) &&
            pdaData.StkStockCount.BillNo == scanInput.Barcode)
        {
            throw Oops.Bah(L.Text["请勿重复扫描单号[{0}]", scanInput.Barcode]);
        }

        // This request only empties the waiting list. No operation runs and the display is not
        // refreshed.
        if (scanInput.RemoveFromWaitingList)
        {
            pdaData.WaitingConfirmBarcodes.Clear();
            return Task.CompletedTask;
        }

        // The first pass hands the operations the scanned text, with the whole input under
        // "ScanBarcodeType" in Properties.
        PdaLocalBillScanBarcodeArgs args = new()
        {
            TranId = tranId,
            Key = this.Key,
            BarcodeString = scanInput.Barcode,
            Barcodes = new(),
            IsResult = false,
            IsRepeat = scanInput.IsRepeat,
            Properties = new()
            {
                { "ScanBarcodeType", scanInput }
            }
        };
        // Operations run in registration order and stop at the first that sets IsResult.
        foreach (var operation in this.ScanBarcodeOperations)
        {
            if (args.IsResult)
            {
                break;
            }

            operation.Operation(args);
        }

        //按包装全部处理了
        if (!args.IsResult)
        {
            //开始转换标签数据,唯一码
            var info = barcode.Split(',');
            // The raw barcode argument must split into exactly five comma-separated parts. The
            // first part is the unique code.
            if (info.Length != 5)
            {
                throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
            }

            if (string.IsNullOrEmpty(info[0]))
            {
                throw Oops.Bah("唯一码不存在");
            }

            // The unique code must exist as a label record, otherwise Pda1013 is raised with that
            // code.
            var barcodeCount = Rep.Change<BdBarcode>().AsQueryable().Where(t => t.Barcode == info[0]).First();
            if (barcodeCount == null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1013, info[0]);
            }

            // The second pass uses only the unique code, the caller's isRepeat and ext, and no
            // Properties.
            PdaLocalBillScanBarcodeArgs args1 = new()
            {
                TranId = tranId,
                Key = this.Key,
                BarcodeString = info[0],
                Barcodes = new(),
                IsResult = false,
                IsRepeat = isRepeat,
                Ext = ext
            };
            foreach (var operation in this.ScanBarcodeOperations)
            {
                if (args1.IsResult)
                {
                    break;
                }

                operation.Operation(args1);
            }

            // Neither pass was handled by any operation.
            if (!args1.IsResult)
            {
                throw Oops.Bah(PdaErrorCode.Pda1013, scanInput.Barcode);
            }
        }

        // Runs only after a handled scan. Every failure above throws before it.
        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    /// <summary>
    /// 查找功能
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="lookupKey"></param>
    /// <param name="lookupValue"></param>
    /// <returns></returns>
    public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string? lookupValue)
    {
        // "SourceInfo" lists count records and "StockInfo" lists area-location pairs of the loaded
        // count. Any other key throws.
        switch (lookupKey)
        {
            case "SourceInfo":
                return await LookupQuerySourceInfo(tranId, lookupValue);
            case "StockInfo":
                return await LookupQueryStockInfo(tranId, lookupValue);
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Applies the chosen lookup row, then rebuilds the display.
    /// </summary>
    public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        switch (lookupKey)
        {
            case "SourceInfo":
                await SelectLookupDataSourceInfo(tranId, valueKey);
                break;
            case "StockInfo":
                await SelectLookupDataStockInfo(tranId, valueKey);
                break;
            default:
                throw new NotImplementedException();
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// Updates one pagination and refreshes. Any other key throws before the refresh.
    /// </summary>
    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        switch (fieldKey)
        {
            case "SearchDetail":
                SelectFieldDataSearchDetail(tranId, fieldValue);
                break;
            case "SearchBarcode":
                SelectFieldDataSearchBarcode(tranId, fieldValue);
                break;
            default:
                throw new NotImplementedException();
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// "DeleteBarcode" is the only supported key, and valueKey is the label's DetailId.
    /// </summary>
    public override async Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        if (dataKey == "DeleteBarcode")
        {
            DeleteDataDeleteBarcode(tranId, valueKey);
        }
        else
        {
            throw new NotImplementedException();
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// "SubmitBill" is the only supported key. No RefreshShow follows.
    /// </summary>
    public override async Task Submit(long tranId, string submitKey, object? submitData, bool isRepeat)
    {
        if (submitKey == "SubmitBill")
        {
            await SubmitBill(tranId, submitData, isRepeat);
        }
        else
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Returned by BillSchema and declares no members of its own.
    /// </summary>
    public class PdaSchema : IPdaSchema
    {
    }

    /// <summary>
    /// "SubmitPrintBarcodePreview" is the only handled key. Any other key returns null.
    /// </summary>
    public override async Task<object?> SubmitReturnData(long tranId, string submitKey, object? submitData,
        bool isRepeat)
    {
        //打印标签
        if (submitKey == "SubmitPrintBarcodePreview")
        {
            // Resolved per call to render the chosen label template.
            SysReportTemplateService reportTemplateService =
                Furion.App.GetService<SysReportTemplateService>(ServiceProvider);

            // submitData is read through ToString() as JSON holding the label id, new quantity,
            // template id and optional DPI.
            var printInfo =
                Newtonsoft.Json.JsonConvert.DeserializeObject<PdaStkStockCountPrintInfo>(submitData?.ToString() ?? "");
            // IncludeNavCol loads the label's navigation data. The label is found by id.
            BdBarcode bdBar = await Rep.Change<BdBarcode>().AsQueryable()
                .IncludeNavCol()
                .FirstAsync(x => x.Id == SqlFunc.ToInt64(printInfo.BarcodeId));
            var pdaData = GetPdaData(tranId);


            // The matching record in the second label table is found by the label's text.
            BarBarcode? barBarcode = await Rep.Change<BarBarcode>().AsQueryable()
                .IncludeNavCol()
                .FirstAsync(x => x.Barcode == bdBar.Barcode);

            barBarcode.Qty = printInfo.Fqty;
            // Built before bdBar.Qty changes, so OriginQty and OriginBarcodeJson hold the values
            // before the edit and OpQty holds the new one.
            var barcodeLog = new BdBarcodeLog()
            {
                OpTranId = 0,
                BarcodeId = bdBar.Id,
                Barcode = bdBar.Barcode,
                OriginQty = bdBar.Qty,
                OpQty = printInfo.Fqty,
                UnitId = bdBar.UnitId,
                OriginStatus = bdBar.Status,
                CurStatus = bdBar.Status,
                MaterialId = bdBar.MaterialId,
                BatchNo = bdBar.BatchNo,
                ProduceDate = bdBar.ProduceDate,
                ExpiryDate = bdBar.ExpiryDate,
                RelBillKey = bdBar.SrcBillKey,
                RelBillId = bdBar.SrcBillId,
                RelBillEntryId = bdBar.SrcBillEntryId,
                RelBillNo = bdBar.SrcBillNo,
                RelBillType = "ModifyBarcode",
                RelBillEntrySeq = bdBar.SrcBillEntrySeq,
                SrcWhAreaId = bdBar.WhAreaId,
                SrcWhLocId = bdBar.WhLocId,
                DestWhAreaId = bdBar.WhAreaId,
                DestWhLocId = bdBar.WhLocId,
                OriginBarcodeJson = bdBar.ToJson()
            };
            // The log is inserted first, then both label tables are updated to the same new
            // quantity.
            await Rep.Change<BdBarcodeLog>().InsertAsync(barcodeLog);
            bdBar.Qty = printInfo.Fqty;
            await Rep.Change<BarBarcode>().UpdateAsync(barBarcode);
            await Rep.Change<BdBarcode>().UpdateAsync(bdBar);
            // The template is rendered for this one label id, and .Result blocks until the report
            // is ready.
            var report = reportTemplateService.GetReport(Convert.ToInt64(printInfo?.TemplateId),
                typeof(BarBarcodeService).AssemblyQualifiedName, new(){printInfo!.BarcodeId}).Result;
            await report.RenderAsync();
            //必须得返回Base64Image格式
            List<string> base64ImagesList = new List<string>();
            var service = new Stimulsoft.Report.Export.StiPngExportService();
            // Each rendered page is exported as its own PNG at the requested DPI, or 200 when none
            // is given.
            for (var i = 0; i < report.RenderedPages.Count; i++)
            {
                var stream = new MemoryStream();
                var settings = new Stimulsoft.Report.Export.StiPngExportSettings
                {
                    PageRange = new Stimulsoft.Report.StiPagesRange(i + 1),
                    ImageResolution = printInfo.Dpi ?? 200
                };
                service.ExportImage(report, stream, settings);
                // Rewound after the export wrote the image, before ToArray copies its bytes.
                stream.Seek(0, SeekOrigin.Begin);
                // The PNG bytes pass through PdaHelper.GetBitmapData before Base64 encoding.
                var imagesBase64 = Convert.ToBase64String(PdaHelper.GetBitmapData(stream.ToArray()));

                base64ImagesList.Add(imagesBase64);
            }

            // One Base64 string per rendered page, in page order.
            return base64ImagesList;
        }

        // Keys other than the print preview return null.
        return null;
    }
}
