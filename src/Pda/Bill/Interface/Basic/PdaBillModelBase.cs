/*
 * Drives one handheld bill, cached per transaction id, from choosing source bills through scanning
 * barcodes to saving in the Erp. Each operation reads the cached PdaBillData by tranId and changes
 * its head, rows, barcode list and row-to-barcode allocations in place. A scan goes through the
 * configured scan operations, checks, a first-in-first-out test and MatchingBarcode, which fills
 * rows in order; quantity edits and deletions clear allocations and rematch the remaining
 * barcodes. Submit groups allocations by summary fields into rows of a subclass-built table, saves
 * through SaveBill, may audit, then writes barcode stock state and logs.
 */
using System.Data;
using System.Globalization;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service.Pda.Enum;
using Lanvirex.Core.Entity.Pda.Erp;
using Newtonsoft.Json;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 单据模型基类: 一张单据(PdaBillData)从选源单, 扫码匹配明细, 修改, 删除到提交的流程.
/// 子类给出单据结构(Config), 提交表(CreateSubmitTable/SetSubmitRowValue)和 Erp 的保存(SaveBill)
/// </summary>
public abstract class PdaBillModelBase : IPdaBillModel, ITransient
{
    /// <summary>源单选择的数据键</summary>
    public const string SourceInfo = "SourceInfo";

    /// <summary>
    /// Services come from this provider on each property access, so the model keeps no repository
    /// or cache instance of its own.
    /// </summary>
    protected PdaBillModelBase(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    protected IServiceProvider _serviceProvider { get; set; }

    /// <summary>当前用户</summary>
    protected UserManager _userManager => App.GetService<UserManager>(_serviceProvider);

    /// <summary>单据缓存</summary>
    protected PdaCacheService PdaCacheService => App.GetService<PdaCacheService>(_serviceProvider);

    #region 配置

    /// <summary>
    /// Passed as args.Key to scan operations and written as OpFuncKey in every barcode log.
    /// </summary>
    public abstract string Key { get; }

    /// <summary>单据结构和业务参数(子类可只重写 BillSchema 和参数属性)</summary>
    public virtual PdaBillModelConfig Config { get; set; } = new() { BillParams = new PdaBillModelParams() };

    /// <summary>
    /// All schema-driven code here (display columns, lookup mappings, the source link) reads
    /// through this property, so overriding it changes all of them.
    /// </summary>
    public virtual IPdaBillSchema BillSchema => Config.BillSchema;

    /// <summary>
    /// Only 入库 and 出库 are singled out: they gate in-stock checks and decide how WriteBarcodeLog
    /// sets the in-stock flag; other values move stock only when DcStockId is a summary field.
    /// </summary>
    public virtual BarOpType OpType => Config.BillParams.OpType;

    /// <summary>
    /// Decides whether a stock must be chosen before scanning and whether a barcode keeps its own
    /// stock when it differs from the chosen one.
    /// </summary>
    public virtual FirstStockType FirstStockType => Config.BillParams.FirstStockType;

    /// <summary>
    /// When true, quantity beyond the matching rows' remaining amount is added to the last matching
    /// row instead of failing.
    /// </summary>
    public virtual bool IsOverSourceQty => Config.BillParams.IsOverSourceQty;

    /// <summary>
    /// When true, a barcode with no matching row, or a scan on a bill with no rows, gets a new row
    /// marked IsNew instead of an error.
    /// </summary>
    public virtual bool IsOverSourceItem => Config.BillParams.IsOverSourceItem;

    /// <summary>
    /// When true, scanning a barcode whose source bill is of this bill's source type and not yet
    /// loaded first pulls that source bill in.
    /// </summary>
    public virtual bool IsScanBarcodeFindSource => Config.BillParams.IsScanBarcodeFindSource;

    public virtual bool IsDeductShowModifyQty => Config.BillParams.IsDeductShowModifyQty;

    /// <summary>
    /// Turns on the 入库/出库 in-stock checks in CheckBarcode.
    /// </summary>
    public virtual bool IsBarcodeOpTypeInOutLimit => Config.BillParams.IsBarcodeOpTypeInOutLimit;

    /// <summary>
    /// FifoCheck does nothing unless this is set.
    /// </summary>
    public virtual bool IsFifo => Config.BillParams.IsFifo;

    /// <summary>
    /// Warn fills a P202 response and lets the scan go on; any other value stops the scan with an
    /// exception.
    /// </summary>
    public virtual PdaFifoHintType FifoHintType => Config.BillParams.FifoHintType;

    /// <summary>
    /// A barcode is allocated only to rows equal to it on all these fields, compared as formatted
    /// strings; an empty list matches every row.
    /// </summary>
    public virtual List<PdaSummaryOperationField> SummaryOperationFields => Config.BillParams.SummaryOperationFields;

    /// <summary>
    /// Allocations are grouped into submit rows by these fields; containing DcStockId also makes
    /// the bill act as a transfer in stock handling.
    /// </summary>
    public virtual List<PdaSummaryBillField> SummaryBillFields => Config.BillParams.SummaryBillFields;

    /// <summary>扫码业务(按顺序执行)</summary>
    protected List<IPdaScanBarcodeOperation> ScanBarcodeOperations => Config.BillParams.ScanBarcodeOperations;

    /// <summary>初始化模型(登记扫码业务)</summary>
    public virtual void Initialization()
    {
        // A fresh config may have no list yet.
        Config.BillParams.ScanBarcodeOperations ??= new();
        // Appended at the end, so operations already in the list run first and may claim a scan
        // before the generic one; calling this twice would register it twice.
        Config.BillParams.ScanBarcodeOperations.Add(App.GetService<PdaScanBarcodeOperation>(_serviceProvider));
    }

    /// <summary>新单据的初始值</summary>
    public virtual void BillDataInitialization(PdaBillData billData)
    {
        // RefreshShow copies the same ids again on every refresh.
        billData.DataShow.TranId = billData.TranId;
        billData.DataShow.UserId = billData.UserId;
    }

    /// <summary>源单选择模型的 Key: 源单类型_目标单类型</summary>
    protected virtual string SourceLookupKey => $"{BillSchema.BillLink.SourceKey}_{BillSchema.BillLink.DestKey}";

    /// <summary>处理选择模型的 Key(子类可换成自己的选择模型)</summary>
    protected virtual string HandleLookupKey(string lookupKey) => lookupKey;

    /// <summary>
    /// Methods below change the returned object in place and never store it back through the cache
    /// explicitly.
    /// </summary>
    protected PdaBillData GetBillData(long tranId) => PdaCacheService.GetBillData(tranId);

    /// <summary>设置单据头的字段</summary>
    public virtual void SetScanHeadValue(long tranId, string fieldName, object value)
    {
        // The display changes only at the next RefreshShow.
        GetBillData(tranId).ScanHead[fieldName] = value;
    }

    #endregion

    #region 显示

    /// <summary>刷新显示数据</summary>
    public virtual void RefreshShow(long tranId)
    {
        // Rebuilds the display copy from the bill: stock text, source numbers, head fields, rows,
        // barcodes and serial numbers.
        var billData = GetBillData(tranId);
        var show = billData.DataShow;
        show.TranId = billData.TranId;
        show.UserId = billData.UserId;
        var stock = billData.StockInfo;
        // Shows "Name[Location]", "Name" without a location, or empty when no stock id is set; an
        // id of "0" counts as unset.
        show.Stock = IsEmptyId(stock.StockId) ? "" : $"{stock.StockName}" + (IsEmptyId(stock.StockLocId) ? "" : $"[{stock.StockLocName}]");
        // Several heads with one source bill number show it once.
        show.SourceBill = billData.SourceHeads.Select(r => r.SourceBillNo).Distinct().ToList();

        // The head is rebuilt so only schema DestHead columns appear; without DestHead the shown
        // head is empty.
        show.DestData.Head = new();
        foreach (var column in BillSchema.DestHead ?? new())
        {
            show.DestData.Head[column.Fieldname] = FormatValue(billData.ScanHead[column.Fieldname]);
        }

        // GetTotalShowDetails lets a subclass merge or filter rows for display without changing
        // ScanDetails.
        show.DestData.Details = GetTotalShowDetails(tranId, billData.ScanDetails)
            .Select(r => SetDetailValueShow(tranId, billData.DetailIncludeBarcodes, r)).ToList();

        show.Barcodes = billData.BarcodeList.Select(r => GetBarcodeShow(r)).ToList();
        // A null IsNew shows as false.
        show.SerialNumbers = billData.SerialNumbers.Select(r => new ShowSerialNumbers
        {
            DetailId = r.DetailId, SerialNumberId = r.SerialNumberId, SerialNumber = r.SerialNumber, MaterialId = r.MaterialId,
            MaterialNumber = r.MaterialNumber, MaterialName = r.MaterialName, SQty = r.SQty, IsNew = r.IsNew ?? false
        }).ToList();
    }

    /// <summary>显示的明细</summary>
    public virtual List<PdaScanDetail> GetTotalShowDetails(long tranId, List<PdaScanDetail> scanDetails) => GetTotalShowDetails(scanDetails);

    /// <summary>
    /// By default the stored rows are shown as they are.
    /// </summary>
    public virtual List<PdaScanDetail> GetTotalShowDetails(List<PdaScanDetail> scanDetails) => scanDetails;

    /// <summary>明细行的显示</summary>
    public virtual PdaDetailShowInfo SetDetailValueShow(long tranId, Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaScanDetail pdaScandDetail)
    {
        // Title reads like "[M01]Bolt"; a null spec shows as an empty subtitle.
        var show = new PdaDetailShowInfo
        {
            DetailId = pdaScandDetail.DetailId,
            Title = $"[{pdaScandDetail.MaterialNumber}]{pdaScandDetail.MaterialName}",
            SubTitle = pdaScandDetail.MaterialSpec ?? "",
            ScanQty = pdaScandDetail.ScanQty,
            Qty = pdaScandDetail.Qty,
            IsNew = pdaScandDetail.IsNew
        };
        // Lists the ids of barcodes allocated to this row, so a barcode split over two rows
        // appears under both.
        if (detailIncludeBarcodes.TryGetValue(pdaScandDetail.DetailId, out var includes))
        {
            show.IncludeBarcodes.AddRange(includes.Select(r => r.PdaBarcode.DetailId));
        }

        // Schema detail columns are read through the row's indexer and formatted like every other
        // shown value.
        foreach (var column in BillSchema.BillDetail ?? new())
        {
            show.Properties[column.Fieldname] = FormatValue(pdaScandDetail[column.Fieldname]);
        }

        return show;
    }

    /// <summary>条码行的显示(条码列按单据结构取值)</summary>
    protected virtual PdaBarcodeShowInfo GetBarcodeShow(PdaBarcode pdaBarcode)
    {
        // Stock and scanned quantity come from the calculated barcode, the full quantity from the
        // stored barcode; Value reads "5/10" when 5 of a 10-unit barcode were scanned.
        var calc = pdaBarcode.CalcBarcode;
        var show = new PdaBarcodeShowInfo
        {
            Properties = new(),
            DetailId = pdaBarcode.DetailId,
            BarcodeId = $"{pdaBarcode.Barcode?.Id}",
            Title = pdaBarcode.Barcode?.Barcode ?? "",
            SubTitle = $"[{calc.MaterialNumber}]{calc.MaterialName}",
            Value = $"{FormatValue(calc.ScanQty)}/{FormatValue(pdaBarcode.Barcode?.Qty)}",
            StockKey = $"{calc.StockId}_{calc.StockLocId}",
            StockValue = $"{calc.StockName}" + (string.IsNullOrEmpty(calc.StockLocName) ? "" : $"[{calc.StockLocName}]"),
            ScanQty = FormatValue(calc.ScanQty),
            Qty = FormatValue(pdaBarcode.Barcode?.Qty)
        };
        // Columns named Id, Barcode or Qty, in any case, reuse the values above; other columns
        // come from the calculated barcode.
        foreach (var column in BillSchema.Barcode ?? new())
        {
            show.Properties[column.Fieldname] = column.Fieldname.ToLower() switch
            {
                "id" => show.BarcodeId,
                "barcode" => show.Title,
                "qty" => show.Qty,
                _ => FormatValue(calc[column.Fieldname])
            };
        }

        return show;
    }

    /// <summary>
    /// One formatter for display, row matching and summary keys: midnight dates print the date
    /// only, other dates add the time, decimals drop trailing zeros so 2.500 prints 2.5, and null
    /// prints empty; so 2.50 on a barcode matches 2.5 on a row.
    /// </summary>
    protected static string FormatValue(object value) => value switch
    {
        null => "",
        DateTime date => date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss"),
        decimal d => d.ToString("0.######", CultureInfo.InvariantCulture),
        _ => Convert.ToString(value, CultureInfo.InvariantCulture)
    };

    /// <summary>
    /// Ids are strings throughout the class; both empty and "0" count as unset.
    /// </summary>
    protected static bool IsEmptyId(string id) => string.IsNullOrEmpty(id) || id == "0";

    #endregion

    #region 选择基础资料和源单

    /// <summary>取选择模型: 源单选择(SourceInfo)用本单的源单模型</summary>
    protected IPdaLookupModel GetLookupModel(string lookupKey)
    {
        // An empty key, SourceInfo, or the link's source key all resolve to the source lookup,
        // keyed "source_dest": source key SO with dest key OUT gives "SO_OUT".
        if (string.IsNullOrEmpty(lookupKey) || lookupKey == SourceInfo || lookupKey == BillSchema.BillLink.SourceKey)
        {
            lookupKey = SourceLookupKey;
        }

        // HandleLookupKey runs after that mapping, so an override sees the resolved key.
        return PdaCacheService.GetPdaBasicModel(HandleLookupKey(lookupKey));
    }

    /// <summary>查询选择数据</summary>
    public virtual List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue)
    {
        var model = GetLookupModel(lookupKey);
        // Bill lookups search source heads, basic lookups search basic data; the bill case is
        // tested first, so a model of both kinds is used as a bill lookup.
        return model switch
        {
            IPdaBillLookupModel billModel => billModel.GetLookupOutput(tranId, billModel.QuerySourceHead(tranId, lookupValue)),
            IPdaBasicLookupModel basicModel => basicModel.GetLookupOutput(tranId, basicModel.QueryBasicData(tranId, lookupValue)),
            _ => throw Oops.Bah(L.Text["Lookup[{0}]不能查询", lookupKey])
        };
    }

    /// <summary>
    /// 选择数据: lookupDataKey 为 SourceInfo 时 key 是源单(内码或单号), 否则 key 是基础资料内码(或编码),
    /// 按列的 LookupMappings 写入 lookupDataKey 指向的位置
    /// </summary>
    public virtual bool SelectLookupData(long tranId, string lookupKey, string key, string lookupDataKey, QueryType queryType = QueryType.Id)
    {
        var model = GetLookupModel(lookupKey);
        // A source is selected when the data key is SourceInfo, or when it is empty and the model
        // is a bill lookup; && binds tighter than ||.
        if (lookupDataKey == SourceInfo || model is IPdaBillLookupModel && string.IsNullOrEmpty(lookupDataKey))
        {
            return SelectSourceBill(tranId, key, queryType == QueryType.Id, model);
        }

        if (model is not IPdaBasicLookupModel basicModel)
        {
            throw Oops.Bah(L.Text["Lookup[{0}]不是基础资料类型", lookupKey]);
        }

        // QueryType.Id reads one row by inner id; any other type runs the custom filter with the
        // key as a code.
        var table = queryType == QueryType.Id ? basicModel.GetBasicData(tranId, key) : basicModel.QueryCustomData(tranId, key);
        // When nothing is found the bill and display stay unchanged.
        if (table == null || table.Rows.Count <= 0)
        {
            return false;
        }

        var result = SetLookupValueAction(tranId, table, lookupKey, lookupDataKey);
        // Refreshed only after a value was written.
        RefreshShow(tranId);
        return result;
    }

    /// <summary>选择源单(按内码或单号), 没有找到时返回 false</summary>
    public virtual bool SelectSourceBill(long tranId, string key, bool isId, IPdaLookupModel model = null)
    {
        // With no model passed and no source lookup registered, the bill has no source and false
        // is returned instead of an error.
        if (model == null && !PdaProxy.BasicModels.ContainsKey(HandleLookupKey(SourceLookupKey)))
        {
            return false;
        }

        // A registered source model that is not a bill lookup is a configuration error.
        if ((model ?? GetLookupModel(SourceLookupKey)) is not IPdaBillLookupModel billModel)
        {
            throw Oops.Bah(PdaErrorCode.Pda1030);
        }

        var head = isId ? billModel.GetSourceHeadForId(tranId, key) : billModel.GetSourceHeadForBillNo(tranId, key);
        if (head == null || head.Rows.Count <= 0)
        {
            return false;
        }

        // A head table can hold several rows of one bill; distinct ids fetch each bill's details
        // once.
        var ids = head.Rows.Cast<DataRow>().Select(r => $"{r["SourceBillId"]}").Distinct().ToList();
        // A null barcode lets SetSourceInfo go on even when every head is already loaded, so
        // details not yet present are still added.
        SetSourceInfo(tranId, head, billModel.GetSourceDetailForIds(tranId, ids), null);
        return true;
    }

    /// <summary>
    /// 扫描仓库: 依次用仓库(仓位)选择模型按编码(仓库编码 或 仓库编码_仓位编码)查找, 找到时设为当前仓库;
    /// 结果列为 StockId/StockNumber/StockName[/StockLoc*] 或 FID/FNumber/FName
    /// </summary>
    public virtual bool ScanStock(long tranId, string code, params string[] lookupKeys)
    {
        // Text that is an existing barcode is never taken as a stock code.
        if (string.IsNullOrWhiteSpace(code) || App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).IsAny(r => r.Barcode == code))
        {
            return false;
        }

        // Keys are tried in order and the first one finding a row wins; unregistered or non-basic
        // keys are skipped.
        foreach (var lookupKey in lookupKeys)
        {
            if (!PdaProxy.BasicModels.ContainsKey(HandleLookupKey(lookupKey)) ||
                PdaCacheService.GetPdaBasicModel(HandleLookupKey(lookupKey)) is not IPdaBasicLookupModel model)
            {
                continue;
            }

            // Only the part before the first underscore is searched: for "W01_A3" the query gets
            // "W01" and the row whose codes join to "W01_A3" is picked.
            var table = model.QueryBasicData(tranId, code.Split('_')[0]);
            // Reads the preferred column, else the fallback one, and turns empty into null, so
            // both column layouts compare alike.
            string Value(DataRow r, string name, string other) =>
                (table.Columns.Contains(name) ? $"{r[name]}" : other != null && table.Columns.Contains(other) ? $"{r[other]}" : "") is { Length: > 0 } v ? v : null;
            // A plain code like "W01" matches only a row without a location; a combined code must
            // match stock and location together.
            var row = table?.Rows.Cast<DataRow>().FirstOrDefault(r =>
                $"{Value(r, "StockNumber", "FNumber")}_{Value(r, "StockLocNumber", null)}" == code || Value(r, "StockNumber", "FNumber") == code && Value(r, "StockLocNumber", null) == null);
            if (row == null)
            {
                continue;
            }

            // The whole stock info is replaced, so an old location never stays with a new stock.
            GetBillData(tranId).StockInfo = new PdaBillStockInfo
            {
                StockId = Value(row, "StockId", "FID"), StockNumber = Value(row, "StockNumber", "FNumber"), StockName = Value(row, "StockName", "FName"),
                StockLocId = Value(row, "StockLocId", null), StockLocNumber = Value(row, "StockLocNumber", null), StockLocName = Value(row, "StockLocName", null)
            };
            RefreshShow(tranId);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 把选择的数据按列的映射写入单据: ScanHead.X 写单据头, BarcodeList[.明细].X 写条码, ScanDetails[.明细].X 写明细, StockInfo 写当前仓库
    /// </summary>
    public virtual bool SetLookupValueAction(long tranId, DataTable table, string lookupKey, string lookupDataKey)
    {
        var billData = GetBillData(tranId);
        // Only the first row of the result is applied.
        var row = table.Rows[0];
        var (area, detailId, field) = SplitDataKey(lookupDataKey);
        // Searches head, barcode, then detail columns for a lookup whose data key equals
        // "area.field", or with no data key whose field name matches; the first hit supplies the
        // mappings.
        var column = new[] { BillSchema.DestHead, BillSchema.Barcode, BillSchema.BillDetail }
            .Where(r => r != null).SelectMany(r => r)
            .FirstOrDefault(r => r.Lookup != null && ($"{area}.{field}".Equals(r.Lookup.LookupDataKey, StringComparison.OrdinalIgnoreCase) ||
                                                      r.Lookup.LookupDataKey == null && r.Fieldname.Equals(field, StringComparison.OrdinalIgnoreCase)));
        var mappings = column?.Lookup?.LookupMappings;
        if (mappings == null || mappings.Count <= 0)
        {
            // 没有映射时按列名写入
            mappings = table.Columns.Cast<DataColumn>().Select(c => new PdaLookupMapping(c.ColumnName, c.ColumnName)).ToList();
        }

        foreach (var mapping in mappings)
        {
            // A mapped column missing from the result, or DBNull, writes null, so mapped fields
            // are cleared rather than left stale.
            var value = table.Columns.Contains(mapping.SourceFieldName) ? row[mapping.SourceFieldName] : null;
            SetDataValue(billData, area, detailId, mapping.DestFieldName, value is DBNull ? null : value);
        }

        return true;
    }

    /// <summary>拆分数据键: 区域.[明细主键.]字段</summary>
    protected static (string Area, string DetailId, string Field) SplitDataKey(string dataKey)
    {
        // "Remark" gives (ScanHead, null, Remark); "ScanDetails.Qty" targets every row;
        // "ScanDetails.12.Qty" only row 12; extra dots stay in the field, so "A.1.B.C" gives field
        // "B.C"; a null key gives an empty field.
        var parts = (dataKey ?? "").Split('.');
        return parts.Length switch
        {
            1 => ("ScanHead", null, parts[0]),
            2 => (parts[0], null, parts[1]),
            _ => (parts[0], parts[1], string.Join('.', parts.Skip(2)))
        };
    }

    /// <summary>写入单据数据的一个字段</summary>
    protected virtual void SetDataValue(PdaBillData billData, string area, string detailId, string field, object value)
    {
        // Area names match in any case; any unknown area writes to the head.
        switch (area.ToLower())
        {
            case "barcodelist":
                // A null detail id targets every barcode; an id matching none is an error rather
                // than a silent no-op.
                var barcodes = billData.BarcodeList.Where(r => detailId == null || r.DetailId == detailId).ToList();
                if (detailId != null && barcodes.Count <= 0) throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
                // A new ScanQty can change where the barcode's quantity belongs, so all barcodes
                // are rematched; the value is converted with invariant culture, so the decimal
                // separator is a dot.
                if (field.Equals(nameof(PdaScanDetail.ScanQty), StringComparison.OrdinalIgnoreCase))
                {
                    ModifyBarcodeQty(billData.TranId, barcodes, Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                    break;
                }

                // Allocation entries matched by barcode detail id get the value too, which reaches
                // them even where they hold separate copies of the barcode, as after the JSON
                // restore in ScanBarcodes or ReMatchingBarcodes.
                barcodes.ForEach(r => r.CalcBarcode[field] = value);
                var ids = barcodes.Select(r => r.DetailId).ToList();
                foreach (var include in billData.DetailIncludeBarcodes.Values.SelectMany(r => r).Where(r => ids.Contains(r.PdaBarcode.DetailId)))
                {
                    include.PdaBarcode.CalcBarcode[field] = value;
                }

                break;
            case "scandetails":
                // Same all-or-one rule as barcodes; row quantities written here are not
                // reallocated.
                var details = billData.ScanDetails.Where(r => detailId == null || r.DetailId == detailId).ToList();
                if (detailId != null && details.Count <= 0) throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
                details.ForEach(r => r[field] = value);
                break;
            case "stockinfo":
                // Copying into a PdaScanDetail lets the field be set by name; only the six stock
                // and location fields are carried back.
                var stock = new PdaScanDetail();
                PdaFields.CopyTo(billData.StockInfo, stock);
                stock[field] = value;
                billData.StockInfo = new PdaBillStockInfo
                {
                    StockId = stock.StockId, StockNumber = stock.StockNumber, StockName = stock.StockName,
                    StockLocId = stock.StockLocId, StockLocNumber = stock.StockLocNumber, StockLocName = stock.StockLocName
                };
                break;
            default:
                billData.ScanHead[field] = value;
                break;
        }
    }

    /// <summary>修改字段: fieldDataKey 的写法同 SetLookupValueAction</summary>
    public virtual void SetFieldModifyAction(long tranId, string fieldDataKey, string value)
    {
        // Values arrive as strings and are written through the same area routing as lookups.
        var billData = GetBillData(tranId);
        var (area, detailId, field) = SplitDataKey(fieldDataKey);
        SetDataValue(billData, area, detailId, field, value);
        RefreshShow(tranId);
    }

    #endregion

    #region 源单

    /// <summary>设置源单: 源单头合并到单据头, 源单明细成为单据明细</summary>
    public virtual void SetSourceInfo(long tranId, DataTable headTable, DataTable detailTable, BarBarcode barcode)
    {
        var billData = GetBillData(tranId);
        var heads = ToList<PdaSourceHead>(headTable);
        var details = ToList<PdaSourceDetail>(detailTable);
        // Heads and details already on the bill are dropped first, so selecting the same source
        // twice adds nothing new.
        heads.RemoveAll(h => billData.SourceHeads.Exists(r => r.SourceBillId == h.SourceBillId));
        details.RemoveAll(d => billData.SourceDetails.Exists(r => r.SourceBillId == d.SourceBillId && r.SourceBillEntryId == d.SourceBillEntryId));
        // When a scanned barcode brought the source and all its heads are already loaded, nothing
        // happens; a manual selection goes on so missing details can still be added.
        if (heads.Count <= 0 && barcode != null)
        {
            return;
        }

        BeforeSetSourceInfo(billData, heads, details);
        // The base check throws or returns true; an override returning false stops here with the
        // bill unchanged.
        if (!GetSourceMatching(heads, billData.SourceHeads, barcode))
        {
            return;
        }

        // Only the first new head is copied into the bill head; the others are kept in SourceHeads
        // alone.
        if (heads.Count > 0)
        {
            var scanHead = new PdaScanHead();
            PdaFields.CopyTo(heads[0], scanHead);
            // 已填的单据头值保留
            foreach (var prop in typeof(PdaHeadBase).GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Properties"))
            {
                var old = prop.GetValue(billData.ScanHead);
                // A value already filled on the head wins over an empty source value; a non-empty
                // source value replaces it.
                if (old != null && $"{old}" != "" && $"{scanHead[prop.Name]}" == "") scanHead[prop.Name] = old;
            }

            foreach (var pair in billData.ScanHead.Properties)
            {
                // Extension properties follow the same rule.
                if (pair.Value != null && $"{pair.Value}" != "" && $"{scanHead[pair.Key]}" == "") scanHead[pair.Key] = pair.Value;
            }

            // A date already on the head is kept even when the source brings one.
            if (billData.ScanHead.Date != null) scanHead.Date = billData.ScanHead.Date;
            billData.ScanHead = scanHead;
        }

        foreach (var detail in details)
        {
            var scanDetail = new PdaScanDetail();
            PdaFields.CopyTo(detail, scanDetail);
            // Each source row gets a fresh row id, independent of the source entry id.
            scanDetail.DetailId = $"{YitIdHelper.NextId()}";
            scanDetail.ScanQty = 0;
            scanDetail.IsNew = false;
            // In make-bill mode rows start fully scanned at their source quantity, so they can be
            // submitted without barcodes.
            if (Config.BillParams.IsMakeBill) scanDetail.ScanQty = scanDetail.Qty;
            billData.ScanDetails.Add(scanDetail);
        }

        // Added after the rows so the next selection's duplicate check sees these bills.
        billData.SourceHeads.AddRange(heads);
        billData.SourceDetails.AddRange(details);
        // Receives the full tables, including rows dropped as duplicates.
        AfterSetSourceInfo(billData, headTable, detailTable);
        RefreshShow(tranId);
    }

    /// <summary>设置源单前</summary>
    public virtual void BeforeSetSourceInfo(PdaBillData billData, List<PdaSourceHead> headDics, List<PdaSourceDetail> detailDics)
    {
    }

    /// <summary>设置源单后</summary>
    public virtual void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
    }

    /// <summary>新源单须有内码, 不能重复, 且与已选源单的客户, 部门, 车间, 供应商一致</summary>
    public virtual bool GetSourceMatching(List<PdaSourceHead> newHeads, List<PdaSourceHead> sourceHeads, BarBarcode barcode)
    {
        foreach (var m in newHeads)
        {
            // Checks run in order: missing id, already loaded, then agreement with each loaded
            // head on customer, department, workshop and supplier through PdaHelper.IsEquals.
            if (string.IsNullOrEmpty(m.SourceBillId)) throw Oops.Bah(PdaErrorCode.Pda1027);
            if (sourceHeads.Exists(r => r.SourceBillId == m.SourceBillId)) throw Oops.Bah(PdaErrorCode.Pda1018);
            if (sourceHeads.Exists(r => !PdaHelper.IsEquals(r.CustomerId, m.CustomerId) || !PdaHelper.IsEquals(r.DepartmentId, m.DepartmentId)
                                        || !PdaHelper.IsEquals(r.WorkShopId, m.WorkShopId) || !PdaHelper.IsEquals(r.SupplierId, m.SupplierId)))
            {
                throw Oops.Bah(PdaErrorCode.Pda1024);
            }
        }

        return true;
    }

    /// <summary>条码来自本单源单类型时, 取条码的源单</summary>
    public virtual PdaFindSourceInfo GetBarcodeFindSourceInfo(long tranId, BarBarcode barcode)
    {
        if (GetLookupModel(SourceLookupKey) is not IPdaBillLookupModel lookupModel)
        {
            throw Oops.Bah(PdaErrorCode.Pda1030);
        }

        // A barcode last handled by a bill of the source type points to that bill; otherwise its
        // recorded source bill id is used.
        var sourceId = barcode.LastExecBillKey == BillSchema.BillLink.SourceKey && !IsEmptyId(barcode.LastExecBillId)
            ? barcode.LastExecBillId
            : barcode.SourceBillId;
        return new PdaFindSourceInfo
        {
            HeadTable = lookupModel.GetSourceHeadForId(tranId, sourceId),
            DetailTable = lookupModel.GetSourceDetailForIds(tranId, new List<string> { sourceId })
        };
    }

    /// <summary>DataTable 的行转为单据头或明细(按列名)</summary>
    protected static List<T> ToList<T>(DataTable table) where T : new()
    {
        var list = new List<T>();
        // A null table gives an empty list.
        if (table == null) return list;
        foreach (DataRow row in table.Rows)
        {
            var item = new T();
            foreach (DataColumn column in table.Columns)
            {
                var value = row[column] is DBNull ? null : row[column];
                // Values go through the typed indexer first; a value that cannot convert is kept
                // as an extension property instead of failing the table, and types other than
                // PdaHeadBase or PdaDetailBase get no values.
                try
                {
                    if (item is PdaHeadBase head) head[column.ColumnName] = value;
                    else if (item is PdaDetailBase detail) detail[column.ColumnName] = value;
                }
                catch (System.Exception e) when (e is FormatException or InvalidCastException or OverflowException)
                {
                    // 类型不符的值放在扩展字段
                    if (item is PdaHeadBase h) h.Properties[column.ColumnName] = value;
                    else if (item is PdaDetailBase d) d.Properties[column.ColumnName] = value;
                }
            }

            list.Add(item);
        }

        return list;
    }

    #endregion

    #region 扫码

    /// <summary>
    /// 扫描: 依次交给扫码业务(仓库, 条码, 源单, ...), 都不处理时报错
    /// </summary>
    public virtual List<BarBarcode> ScanBarcodeString(long tranId, string barcodeStr, bool isRepeat)
    {
        var args = new PdaScanBarcodeArgs { TranId = tranId, Key = Key, BarcodeString = barcodeStr, Barcodes = new(), IsRepeat = isRepeat };
        // Operations run in list order, null entries are skipped, and the first one setting
        // IsResult ends the loop.
        foreach (var operation in Config.BillParams.ScanBarcodeOperations.Where(r => r != null))
        {
            operation.Operation(args);
            if (args.IsResult) break;
        }

        if (!args.IsResult)
        {
            throw Oops.Bah(L.Text["没有找到条码或单据[{0}]", barcodeStr]);
        }

        RefreshShow(tranId);
        // Returns the barcodes the claiming operation put in args, possibly none.
        return args.Barcodes;
    }

    /// <summary>扫描一个条码并匹配明细</summary>
    public virtual void ScanBarcode(long tranId, BarBarcode barcode, decimal? modifyQty = null)
    {
        var billData = GetBillData(tranId);
        // Runs before any source is pulled in, so a rejected barcode never adds a source bill.
        CheckBarcode(billData, barcode);
        // Only when the barcode names a source bill of this bill's source type that is not loaded
        // yet.
        if (IsScanBarcodeFindSource && !IsEmptyId(barcode.SourceBillId) && (barcode.SourceBillKey ?? "") == BillSchema.BillLink.SourceKey
            && !billData.SourceHeads.Exists(r => r.SourceBillId == barcode.SourceBillId))
        {
            var info = GetBarcodeFindSourceInfo(tranId, barcode);
            // A source with no head or no detail rows is ignored and the scan goes on against the
            // current rows.
            if (info?.HeadTable?.Rows.Count > 0 && info.DetailTable?.Rows.Count > 0)
            {
                SetSourceInfo(tranId, info.HeadTable, info.DetailTable, barcode);
            }
        }

        // Checked after any source was pulled in, so a first scan can both load a source and match
        // it.
        if (billData.ScanDetails.Count <= 0 && !IsOverSourceItem)
        {
            throw Oops.Bah(PdaErrorCode.Pda1011);
        }

        BeforeScanBarcode(tranId, barcode, billData.ScanHead, billData.ScanDetails, billData.StockInfo, billData.BarcodeList);
        // Runs before matching, so a blocked batch changes no rows; a warning only fills the
        // response.
        FifoCheck(tranId, barcode);
        // The scanned quantity is the modified quantity when given, else the barcode's full
        // quantity.
        MatchingBarcode(tranId, new PdaBarcode(barcode, modifyQty ?? barcode.Qty), modifyQty);
        RefreshShow(tranId);
    }

    /// <summary>扫描多个条码(如箱内条码), 有一个失败时都不扫描</summary>
    public virtual void ScanBarcodes(long tranId, List<BarBarcode> barcodes)
    {
        var billData = GetBillData(tranId);
        // The bill is snapshotted as JSON; on any failure the listed parts are restored and the
        // error rethrown, so either every barcode in the list is scanned or none is.
        var backup = JsonConvert.SerializeObject(billData);
        try
        {
            barcodes.ForEach(r => ScanBarcode(tranId, r));
        }
        catch (System.Exception)
        {
            var old = JsonConvert.DeserializeObject<PdaBillData>(backup);
            billData.ScanHead = old.ScanHead;
            billData.SourceHeads = old.SourceHeads;
            billData.SourceDetails = old.SourceDetails;
            billData.ScanDetails = old.ScanDetails;
            billData.BarcodeList = old.BarcodeList;
            billData.DetailIncludeBarcodes = old.DetailIncludeBarcodes;
            throw;
        }
    }

    /// <summary>条码检查: 重复, 状态, 在库, 仓库</summary>
    protected virtual void CheckBarcode(PdaBillData billData, BarBarcode barcode)
    {
        // Duplicates are found by barcode id.
        if (billData.BarcodeList.Exists(r => r.Barcode.Id == barcode.Id))
        {
            throw Oops.Bah(PdaErrorCode.Pda1015, barcode.Barcode);
        }

        if (barcode.IsDelete || barcode.Status is BarcodeStatus.作废 or BarcodeStatus.报废)
        {
            throw Oops.Bah(L.Text["条码[{0}]已作废或报废", barcode.Barcode]);
        }

        if (IsBarcodeOpTypeInOutLimit)
        {
            if (OpType == BarOpType.入库 && barcode.IsInStock) throw Oops.Bah(L.Text["条码[{0}]已在库,不能入库", barcode.Barcode]);
            if (OpType == BarOpType.出库 && !barcode.IsInStock) throw Oops.Bah(L.Text["条码[{0}]不在库,不能出库", barcode.Barcode]);
        }

        // A stock is chosen when its id is neither empty nor "0".
        var hasStock = !IsEmptyId(billData.StockInfo.StockId);
        if (FirstStockType == FirstStockType.Select && !hasStock)
        {
            throw Oops.Bah(PdaErrorCode.Pda1020);
        }

        // A barcode without a stock passes only when a stock is chosen or the type is NoStock;
        // with Auto, a barcode in W01 passes with no stock chosen.
        if (FirstStockType != FirstStockType.NoStock && IsEmptyId(barcode.StockId) && !hasStock)
        {
            throw Oops.Bah(PdaErrorCode.Pda1017);
        }
    }

    /// <summary>扫描条码前(子类检查)</summary>
    public virtual void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
    }

    /// <summary>先进先出: Erp 中同物料同仓库有更早生产的库存时提示或中断</summary>
    protected virtual void FifoCheck(long tranId, BarBarcode barcode)
    {
        // Barcodes without a production date are never checked.
        if (!IsFifo || barcode.ProduceDate == null) return;
        var produceDate = barcode.ProduceDate;
        // FifoCheckErp returns an empty list here, so the check has effect only when a subclass
        // reads Erp stock; the reported row is the earliest one produced before this barcode in
        // another batch.
        var older = FifoCheckErp(tranId, new List<PdaFifoBarInfo>
            {
                new() { MaterialId = barcode.MaterialId, BatchNo = barcode.BatchNo, StockId = barcode.StockId, StockLocId = barcode.StockLocId, ProduceDate = produceDate }
            })
            .Where(r => r.ProduceDate != null && r.ProduceDate < produceDate && r.BatchNo != barcode.BatchNo).OrderBy(r => r.ProduceDate).FirstOrDefault();
        if (older == null) return;
        var message = L.Text["物料先进先出: 批号[{0}]生产日期[{1:yyyy-MM-dd}]更早", older.BatchNo, older.ProduceDate].Value;
        if (FifoHintType == PdaFifoHintType.Warn)
        {
            // Fills the unified result with code P202 and lets the scan go on.
            UnifyContext.Fill(new PdaExtrasRestfulResult<string> { Code = (int)PdaRestfulCode.P202, Message = message, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            return;
        }

        throw Oops.Bah(message);
    }

    /// <summary>取 Erp 的先进先出库存</summary>
    public virtual List<PdaFifoInvInfo> FifoCheckErp(long tranId, List<PdaFifoBarInfo> fifoInvInfos) => new();

    /// <summary>
    /// 条码计算后的仓库: 所选仓库写入调入仓库(DcStock); 条码没有仓库时取所选仓库; 条码的仓库与所选不同时,
    /// 自动(Auto/Default/OperationBin)和不选仓库(NoStock)的出库等单据保留条码的仓库, 其余(如先选仓库 Select、
    /// 不选仓库的入库单据 OpType 入库)取所选仓库, 未选仓库时为空(取源单行的仓库);
    /// 有调入仓库的单据(汇总字段含 DcStockId)条码保留自己的仓库(调出)
    /// </summary>
    protected virtual void SetBarcodeStockInfo(PdaBillData billData, PdaBarcode pdaBarcode)
    {
        // A chosen stock is recorded as the barcode's transfer-in stock whatever the bill type.
        var stock = billData.StockInfo ?? new PdaBillStockInfo();
        var calc = pdaBarcode.CalcBarcode;
        if (!IsEmptyId(stock.StockId))
        {
            calc.DcStockId = stock.StockId;
            calc.DcStockNumber = stock.StockNumber;
            calc.DcStockName = stock.StockName;
            calc.DcStockLocId = stock.StockLocId;
            calc.DcStockLocNumber = stock.StockLocNumber;
            calc.DcStockLocName = stock.StockLocName;
        }

        // Tested after the transfer-in fields are filled, so a transfer still records the chosen
        // stock as its destination.
        if (SummaryBillFields.Exists(r => r.FieldName == nameof(PdaDetailBase.DcStockId)))
        {
            return;
        }

        var barcode = pdaBarcode.Barcode;
        // True only when the barcode has a stock and its stock-location pair differs: barcode
        // W01_A3 against chosen W01 without location differs.
        var differs = !IsEmptyId(barcode?.StockId) && $"{barcode.StockId}_{barcode.StockLocId}" != $"{stock.StockId}_{stock.StockLocId}";
        // Barcode in W01, chosen W02: an Auto bill keeps W01, a Select bill moves it to W02.
        if (differs && (FirstStockType is FirstStockType.Auto or FirstStockType.Default or FirstStockType.OperationBin || FirstStockType == FirstStockType.NoStock && OpType != BarOpType.入库))
        {
            return;
        }

        // No chosen stock and no differing barcode stock leaves the barcode as it is.
        if (IsEmptyId(stock.StockId) && !differs)
        {
            return;
        }

        // Reached with no chosen stock only for a barcode that has a stock, which is then cleared;
        // inbound write-back later takes the stock from the summary row.
        calc.StockId = stock.StockId;
        calc.StockNumber = stock.StockNumber;
        calc.StockName = stock.StockName;
        calc.StockLocId = stock.StockLocId;
        calc.StockLocNumber = stock.StockLocNumber;
        calc.StockLocName = stock.StockLocName;
    }

    /// <summary>条码与明细匹配(按匹配字段)</summary>
    protected virtual List<PdaScanDetail> GetMatchingDetails(PdaBillData billData, PdaBarcode pdaBarcode)
    {
        var fields = SummaryOperationFields ?? new();
        // A field null on both sides matches, since both format to empty text.
        return billData.ScanDetails.Where(r => fields.All(f => $"{FormatValue(pdaBarcode.CalcBarcode[f.FieldName])}" == $"{FormatValue(r[f.FieldName])}")).ToList();
    }

    /// <summary>检查条码能否匹配(不改变单据)</summary>
    public virtual PdaMatchingInfo CheckMatchingQty(long tranId, PdaBarcode inPutPdaBarcode, decimal? modifyQty = null)
    {
        var billData = GetBillData(tranId);
        // The passed barcode's quantity and stock are changed here, but no row or list of the bill
        // is.
        inPutPdaBarcode.CalcBarcode.ScanQty = modifyQty ?? inPutPdaBarcode.Barcode.Qty;
        SetBarcodeStockInfo(billData, inPutPdaBarcode);
        var calc = inPutPdaBarcode.CalcBarcode;
        var info = new PdaMatchingInfo
        {
            StockInfo = new PdaBillStockInfo
            {
                StockId = calc.StockId, StockNumber = calc.StockNumber, StockName = calc.StockName,
                StockLocId = calc.StockLocId, StockLocNumber = calc.StockLocNumber, StockLocName = calc.StockLocName
            }
        };
        var qty = calc.ScanQty;
        foreach (var detail in GetMatchingDetails(billData, inPutPdaBarcode))
        {
            // Rows with 3 and 5 remaining and a 6-unit barcode give (row 1, 3) and (row 2, 3) with
            // nothing left, so the barcode is usable.
            var usable = Math.Max(0, detail.Qty - detail.ScanQty);
            if (usable <= 0 || qty <= 0) continue;
            info.Infos.Add((detail, Math.Min(usable, qty)));
            qty -= Math.Min(usable, qty);
        }

        // Leftover quantity is still usable when over-quantity or over-item is allowed.
        info.Usable = qty <= 0 || IsOverSourceQty || IsOverSourceItem;
        info.Msg = info.Usable ? "" : L.Text["扫描数量超出源单剩余数量"];
        return info;
    }

    /// <summary>
    /// 条码数量分配到匹配的明细: 依次补满各行剩余数量, 多出的数量在允许超数时加到最后一行(或新增行),
    /// 没有匹配行时在允许超物料时新增一行
    /// </summary>
    public virtual void MatchingBarcode(long tranId, PdaBarcode inPutPdaBarcode, decimal? modifyQty = null)
    {
        var billData = GetBillData(tranId);
        var pdaBarcode = inPutPdaBarcode;
        // With no modifyQty the quantity already on the calculated barcode is kept, which is how
        // rematching reuses edited quantities.
        pdaBarcode.CalcBarcode.ScanQty = modifyQty ?? pdaBarcode.CalcBarcode.ScanQty;
        SetBarcodeStockInfo(billData, pdaBarcode);
        var matchingDetails = GetMatchingDetails(billData, pdaBarcode);
        if (matchingDetails.Count <= 0)
        {
            if (!IsOverSourceItem)
            {
                throw Oops.Bah(PdaErrorCode.Pda1016);
            }

            // The new row copied from the barcode becomes the only target.
            matchingDetails.Add(NewScanDetail(billData, pdaBarcode));
        }

        var qty = pdaBarcode.CalcBarcode.ScanQty;
        // Without either allowance the barcode must fit the rows' total remaining: 3 and 5
        // remaining accept up to 8.
        if (!IsOverSourceItem && !IsOverSourceQty && qty > matchingDetails.Sum(r => Math.Max(0, r.Qty - r.ScanQty)))
        {
            throw Oops.Bah(PdaErrorCode.Pda1014);
        }

        var includes = new List<(PdaScanDetail Detail, decimal Qty)>();
        // Source rows are filled in order; new rows are skipped here and take the leftover below.
        foreach (var detail in matchingDetails.Where(r => !r.IsNew))
        {
            if (qty <= 0) break;
            var remaining = detail.Qty - detail.ScanQty;
            if (remaining <= 0) continue;
            var add = Math.Min(remaining, qty);
            detail.ScanQty += add;
            qty -= add;
            includes.Add((detail, add));
        }

        if (qty > 0)
        {
            // Leftover goes to an existing new row, else the last matching row when over-quantity
            // is allowed, else a fresh new row when over-item is allowed: remaining 3 and 5,
            // barcode 10, over-quantity allowed, gives allocations 3 and 7.
            var target = matchingDetails.FirstOrDefault(r => r.IsNew)
                         ?? (IsOverSourceQty ? matchingDetails[^1] : IsOverSourceItem ? NewScanDetail(billData, pdaBarcode) : null);
            if (target == null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1014);
            }

            target.ScanQty += qty;
            // A new row grows its Qty to what was scanned, so it never shows more scanned than
            // planned.
            if (target.IsNew && target.ScanQty > target.Qty) target.Qty = target.ScanQty;
            // Extra quantity merges into the row's existing allocation, so a barcode appears once
            // per row.
            var index = includes.FindIndex(r => r.Detail == target);
            if (index >= 0) includes[index] = (target, includes[index].Qty + qty);
            else includes.Add((target, qty));
        }

        foreach (var (detail, includeQty) in includes)
        {
            if (!billData.DetailIncludeBarcodes.TryGetValue(detail.DetailId, out var list))
            {
                billData.DetailIncludeBarcodes[detail.DetailId] = list = new();
            }

            // Each row maps to its barcodes with the quantity allocated to it; all entries share
            // the one PdaBarcode object added to BarcodeList below.
            list.Add(new PdaIncludeBarcode { PdaBarcode = pdaBarcode, IncludeQty = includeQty });
        }

        billData.BarcodeList.Add(pdaBarcode);
    }

    /// <summary>源单以外的新明细(取条码的值)</summary>
    protected virtual PdaScanDetail NewScanDetail(PdaBillData billData, PdaBarcode pdaBarcode)
    {
        var detail = new PdaScanDetail();
        // Row id, quantities and source link are not copied, so the row starts at zero with no
        // source bill until MatchingBarcode adds the scanned quantity.
        PdaFields.CopyTo(pdaBarcode.CalcBarcode, detail, nameof(PdaScanDetail.DetailId), nameof(PdaScanDetail.ScanQty), nameof(PdaScanDetail.Qty),
            nameof(PdaDetailBase.SourceBillKey), nameof(PdaDetailBase.SourceBillId), nameof(PdaDetailBase.SourceBillNo),
            nameof(PdaDetailBase.SourceBillEntryId), nameof(PdaDetailBase.SourceBillEntrySeq));
        detail.DetailId = $"{YitIdHelper.NextId()}";
        detail.IsNew = true;
        billData.ScanDetails.Add(detail);
        return detail;
    }

    /// <summary>修改条码数量: 重新匹配所有条码</summary>
    protected virtual void ModifyBarcodeQty(long tranId, List<PdaBarcode> barcodes, decimal qty)
    {
        if (qty <= 0) throw Oops.Bah(L.Text["数量必须大于0"]);
        barcodes.ForEach(r => r.CalcBarcode.ScanQty = qty);
        // Every barcode of the bill is rematched, not just the edited ones, because freed or added
        // quantity shifts the allocation of the others.
        ReMatchingBarcodes(tranId, GetBillData(tranId).BarcodeList.ToList());
    }

    /// <summary>清空分配后按原顺序重新匹配条码</summary>
    protected virtual void ReMatchingBarcodes(long tranId, List<PdaBarcode> barcodes)
    {
        var billData = GetBillData(tranId);
        // Snapshot first: new rows are removed, source rows reset to zero and barcodes matched
        // again in their original order, with rows and allocations restored if any barcode fails;
        // a barcode needing a new row gets a fresh one with a new id.
        var backup = JsonConvert.SerializeObject(billData);
        billData.BarcodeList.Clear();
        billData.DetailIncludeBarcodes.Clear();
        billData.ScanDetails.RemoveAll(r => r.IsNew);
        billData.ScanDetails.ForEach(r => r.ScanQty = 0);
        try
        {
            barcodes.ForEach(r => MatchingBarcode(tranId, r, r.CalcBarcode.ScanQty));
        }
        catch (System.Exception)
        {
            var old = JsonConvert.DeserializeObject<PdaBillData>(backup);
            billData.ScanDetails = old.ScanDetails;
            billData.BarcodeList = old.BarcodeList;
            billData.DetailIncludeBarcodes = old.DetailIncludeBarcodes;
            throw;
        }
    }

    /// <summary>删除条码</summary>
    public virtual void DeleteBarcode(long tranId, string detailId)
    {
        var billData = GetBillData(tranId);
        // Found by the barcode's own DetailId, the id shown on barcode lines.
        var barcode = billData.BarcodeList.FirstOrDefault(r => r.DetailId == detailId) ?? throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
        // Removal works by rematching every other barcode, so freed quantity can pull later
        // barcodes onto earlier rows.
        ReMatchingBarcodes(tranId, billData.BarcodeList.Where(r => r != barcode).ToList());
        RefreshShow(tranId);
    }

    /// <summary>删除明细和分到该明细的条码</summary>
    public virtual void DeleteDetail(long tranId, string detailId)
    {
        var billData = GetBillData(tranId);
        var detail = billData.ScanDetails.FirstOrDefault(r => r.DetailId == detailId) ?? throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
        // Barcodes allocated to this row are collected first; a barcode split between this and
        // another row is dropped entirely.
        var removed = billData.DetailIncludeBarcodes.TryGetValue(detailId, out var includes) ? includes.Select(r => r.PdaBarcode.DetailId).ToList() : new();
        billData.ScanDetails.Remove(detail);
        // Removing a source row also removes its source detail, and any source head left without
        // details goes with it.
        if (!detail.IsNew)
        {
            billData.SourceDetails.RemoveAll(r => r.SourceBillId == detail.SourceBillId && r.SourceBillEntryId == detail.SourceBillEntryId);
            billData.SourceHeads.RemoveAll(h => !billData.SourceDetails.Exists(r => r.SourceBillId == h.SourceBillId));
        }

        ReMatchingBarcodes(tranId, billData.BarcodeList.Where(r => !removed.Contains(r.DetailId)).ToList());
        RefreshShow(tranId);
    }

    #endregion

    #region 提交

    /// <summary>
    /// 提交: 按汇总字段合并条码, 生成提交表, 保存到 Erp, 审核, 回写条码; 返回目标单号
    /// </summary>
    public virtual string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
    {
        VerifySubmit(billData);
        // Keyed by row id plus summary values, so two barcodes on one row with equal summary
        // fields become one submit row.
        var summaryDetails = GetSummaryDetails(tranId);
        var submitTable = CreateSubmitTable();
        foreach (var summaryInfo in summaryDetails.Values)
        {
            var newRow = submitTable.NewRow();
            // Groups without barcodes come from make-bill rows and use the make-bill variant.
            if (summaryInfo.PdaBarcodes.Count > 0) SetSubmitRowValue(billData, newRow, billData.ScanHead, summaryInfo);
            else SetMakeSubmitRowValue(billData, newRow, billData.ScanHead, summaryInfo.Values);
            if (ValidateSubmitRowBeforeAdd(newRow))
            {
                submitTable.Rows.Add(newRow);
            }
        }

        // A table whose every row was rejected is treated like an empty bill.
        if (submitTable.Rows.Count <= 0)
        {
            throw Oops.Bah(PdaErrorCode.Pda1022);
        }

        var link = BillSchema.BillLink;
        var paramLog = new PdaSaveBillParamLog
        {
            TranId = tranId, SourceKey = link.SourceKey, TargetKey = link.DestKey, CreateTime = DateTime.Now,
            CreateUserId = _userManager.UserId, CreateUserName = _userManager.RealName
        };
        HandleSaveBillParamLogExtra(tranId, paramLog, submitTable);
        PdaSubmitMessage saveResult;
        // A save that throws is still logged with the exception message before it propagates.
        try
        {
            saveResult = SaveBill(tranId, link.SourceKey, link.DestKey, link.Rob, submitTable, summaryDetails);
        }
        catch (System.Exception e)
        {
            paramLog.Result = e.Message;
            SaveParamLog(paramLog);
            throw;
        }

        // A non-zero ErrCode is logged as failed and then raised.
        paramLog.IsSuccess = saveResult.ErrCode == 0;
        paramLog.Result = saveResult.Message;
        paramLog.TargetBillId = saveResult.InterId;
        paramLog.TargetBillNo = saveResult.BillNo;
        SaveParamLog(paramLog);
        if (saveResult.ErrCode != 0)
        {
            throw Oops.Bah(PdaErrorCode.Pda1033, saveResult.Message);
        }

        if (Config.BillParams.IsAutoAudit)
        {
            // A failed audit raises after the save, before barcodes are written back.
            var checkResult = CheckBill(tranId, link.DestKey, saveResult.InterId);
            if (checkResult.ErrCode != 0)
            {
                throw Oops.Bah(PdaErrorCode.Pda1034, checkResult.Message);
            }
        }

        WriteBarcodeLog(tranId, billData.DetailIncludeBarcodes, saveResult, summaryDetails);
        return saveResult.BillNo;
    }

    /// <summary>提交前检查</summary>
    protected virtual void VerifySubmit(PdaBillData billData)
    {
        if (billData.ScanDetails.Count <= 0) throw Oops.Bah(PdaErrorCode.Pda1022);
        // A bill needs rows, and barcodes too unless it is a make-bill.
        if (billData.BarcodeList.Count <= 0 && !Config.BillParams.IsMakeBill) throw Oops.Bah(PdaErrorCode.Pda1023);
    }

    /// <summary>
    /// 合并提交明细: 每个明细的每个条码按汇总字段(源单字段取明细, 其余取条码)分组, 数量累加
    /// </summary>
    public virtual Dictionary<string, PdaSummaryInfo> GetSummaryDetails(long tranId)
    {
        var billData = GetBillData(tranId);
        // Source link fields are read from the row, other summary fields from the barcode, so all
        // barcodes of one source row share its link values.
        var sourceFields = new[] { "SourceBillKey", "SourceBillId", "SourceBillNo", "SourceBillEntryId", "SourceBillEntrySeq" };
        var fields = SummaryBillFields ?? new();
        var qtyFields = Config.BillParams.SummaryBillQtyFields ?? new();
        var result = new Dictionary<string, PdaSummaryInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var scanDetail in billData.ScanDetails)
        {
            // Rows without barcodes are submitted only in make-bill mode with a positive count,
            // keyed by row id alone.
            if (!billData.DetailIncludeBarcodes.TryGetValue(scanDetail.DetailId, out var includes) || includes.Count <= 0)
            {
                if (Config.BillParams.IsMakeBill && scanDetail.ScanQty > 0)
                {
                    result[scanDetail.DetailId] = new PdaSummaryInfo { ScanQty = scanDetail.ScanQty, Values = scanDetail };
                }

                continue;
            }

            foreach (var include in includes)
            {
                var calc = include.PdaBarcode.CalcBarcode;
                // With summary fields BatchNo and StockId, row 7 with a barcode of batch B1 in W01
                // gives key "7|B1|W01"; keys compare case-insensitively.
                var key = scanDetail.DetailId + "|" + string.Join("|", fields.Select(f =>
                    FormatValue(sourceFields.Contains(f.FieldName) ? scanDetail[f.FieldName] : calc[f.FieldName])));
                if (!result.TryGetValue(key, out var summary))
                {
                    var values = new PdaScanDetail();
                    PdaFields.CopyTo(scanDetail, values);
                    foreach (var field in fields.Where(f => !sourceFields.Contains(f.FieldName)))
                    {
                        var value = calc[field.FieldName];
                        // An empty barcode value keeps the row's value unless the field sets
                        // IsSummaryNull, which copies the empty value too.
                        if (!field.IsSummaryNull && (value == null || $"{value}" == "")) continue;
                        values[field.FieldName] = value;
                    }

                    if (scanDetail.IsNew)
                    {
                        // A row outside the sources submits without any source link.
                        sourceFields.ToList().ForEach(f => values[f] = null);
                    }

                    values.ScanQty = 0;
                    // Quantity fields start at zero and sum the barcodes' values: net weights 4
                    // and 6 give 10.
                    qtyFields.ForEach(f => values[f.FieldName] = 0m);
                    result[key] = summary = new PdaSummaryInfo { Values = values };
                }

                // Adds the allocation, not the barcode quantity, so a barcode split over two rows
                // counts its share in each.
                summary.ScanQty += include.IncludeQty;
                summary.Values.ScanQty = summary.ScanQty;
                foreach (var qtyField in qtyFields)
                {
                    summary.Values[qtyField.FieldName] = Convert.ToDecimal(summary.Values[qtyField.FieldName] ?? 0m) + Convert.ToDecimal(calc[qtyField.FieldName] ?? 0m);
                }

                // A barcode is listed once per group.
                if (!summary.PdaBarcodes.Exists(r => r.DetailId == include.PdaBarcode.DetailId)) summary.PdaBarcodes.Add(include.PdaBarcode);
            }
        }

        return result;
    }

    /// <summary>提交表</summary>
    public abstract DataTable CreateSubmitTable();

    /// <summary>提交表的一行(一个汇总明细)</summary>
    public abstract void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo);

    /// <summary>制单(没有条码)时提交表的一行</summary>
    protected virtual void SetMakeSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaScanDetail detail)
    {
        SetSubmitRowValue(billData, newRow, scanHead, new PdaSummaryInfo { ScanQty = detail.ScanQty, Values = detail });
    }

    /// <summary>行加入提交表前的检查</summary>
    protected virtual bool ValidateSubmitRowBeforeAdd(DataRow submitRow) => true;

    /// <summary>保存日志的附加内容(默认为提交表)</summary>
    protected virtual void HandleSaveBillParamLogExtra(long tranId, PdaSaveBillParamLog paramLog, DataTable submitTable)
    {
        // The submit table as JSON is the logged parameter; overrides can log something else.
        paramLog.Param = JsonConvert.SerializeObject(submitTable);
    }

    private void SaveParamLog(PdaSaveBillParamLog paramLog)
    {
        App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(_serviceProvider).Insert(paramLog);
    }

    /// <summary>保存到 Erp</summary>
    protected abstract PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails);

    /// <summary>审核 Erp 单据(默认不审核)</summary>
    public virtual PdaSubmitMessage CheckBill(long tranId, string destKey, string saveInterId) => new() { ErrCode = 0 };

    /// <summary>提交后回写到条码的目标单据信息(按汇总明细的顺序编行号)</summary>
    protected virtual Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId, PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        var result = new Dictionary<long, PdaBarcodeInfo>();
        var seq = 0;
        foreach (var summary in summaryDetails.Values)
        {
            // Row numbers start at 1 in group order; a barcode in several groups takes the first
            // group's number.
            seq++;
            foreach (var pdaBarcode in summary.PdaBarcodes.Where(r => !result.ContainsKey(r.Barcode.Id)))
            {
                result[pdaBarcode.Barcode.Id] = new PdaBarcodeInfo
                {
                    PdaBarcode = pdaBarcode, TargetBillKey = BillSchema.BillLink.DestKey, TargetBillId = pdaSubmitMessage.InterId,
                    TargetBillNo = pdaSubmitMessage.BillNo, TargetBillEntryId = $"{seq}", TargetBillEntrySeq = $"{seq}"
                };
            }
        }

        return result;
    }

    /// <summary>
    /// 回写条码: 最后执行单据, 入库单的条码在库并取入库仓库(条码的, 否则汇总行的), 出库单的条码不在库, 调拨单的条码取调入仓库; 记录条码日志
    /// </summary>
    protected virtual void WriteBarcodeLog(long tranId, Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaSubmitMessage saveResult, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        var infos = GetSubmitWriteBackBillInfo(tranId, saveResult, summaryDetails);
        // Nothing is written when no group has barcodes, as in a pure make-bill.
        if (infos.Count <= 0) return;
        var rep = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider);
        var ids = infos.Keys.ToList();
        // Barcodes are reloaded from the database, so the log's original values are the stored
        // ones, not the cached copy.
        var barcodes = rep.AsQueryable().Where(r => ids.Contains(r.Id)).ToList();
        var logs = new List<BarBarcodeLog>();
        foreach (var barcode in barcodes)
        {
            var info = infos[barcode.Id];
            var calc = info.PdaBarcode.CalcBarcode;
            var log = new BarBarcodeLog
            {
                Id = YitIdHelper.NextId(), BarcodeId = barcode.Id, Barcode = barcode.Barcode, OpType = OpType,
                TargetBillKey = info.TargetBillKey, TargetBillId = info.TargetBillId, TargetBillNo = info.TargetBillNo,
                TargetBillEntryId = info.TargetBillEntryId, TargetBillEntrySeq = info.TargetBillEntrySeq, OpTranId = tranId, OpFuncKey = Key,
                OpQty = calc.ScanQty, OriginQty = barcode.Qty, IsInStockOrigin = barcode.IsInStock, IsOnceInStockOrigin = barcode.IsOnceInStock,
                SourceStockId = barcode.StockId, SourceStockNumber = barcode.StockNumber, SourceStockName = barcode.StockName,
                SourceStockLocId = barcode.StockLocId, SourceStockLocNumber = barcode.StockLocNumber, SourceStockLocName = barcode.StockLocName,
                CreateTime = DateTime.Now, CreateUserId = _userManager.UserId, CreateUserName = _userManager.RealName
            };
            barcode.LastExecBillKey = info.TargetBillKey;
            barcode.LastExecBillId = info.TargetBillId;
            // Inbound bills put the barcode in stock; outbound bills take it out; other types move
            // it only for transfers.
            if (OpType == BarOpType.入库)
            {
                // 条码没有算出仓库时取它所在汇总行(源单明细)的仓库, 即提交的仓库
                var stock = IsEmptyId(calc.StockId) ? summaryDetails.Values.FirstOrDefault(r => r.PdaBarcodes.Contains(info.PdaBarcode))?.Values ?? calc : calc;
                barcode.IsInStock = true;
                barcode.IsOnceInStock = true;
                barcode.StockId = stock.StockId;
                barcode.StockNumber = stock.StockNumber;
                barcode.StockName = stock.StockName;
                barcode.StockLocId = stock.StockLocId;
                barcode.StockLocNumber = stock.StockLocNumber;
                barcode.StockLocName = stock.StockLocName;
            }
            else if (OpType == BarOpType.出库)
            {
                barcode.IsInStock = false;
            }
            else if (SummaryBillFields.Exists(r => r.FieldName == nameof(PdaDetailBase.DcStockId)) && !IsEmptyId(calc.DcStockId))
            {
                // 调拨(汇总字段含调入仓库): 条码移到调入仓库
                barcode.StockId = calc.DcStockId;
                barcode.StockNumber = calc.DcStockNumber;
                barcode.StockName = calc.DcStockName;
                barcode.StockLocId = calc.DcStockLocId;
                barcode.StockLocNumber = calc.DcStockLocNumber;
                barcode.StockLocName = calc.DcStockLocName;
            }

            // Target fields are read after the update, so each log holds both the before and after
            // state.
            log.IsInStock = barcode.IsInStock;
            log.IsOnceInStock = barcode.IsOnceInStock;
            log.TargetStockId = barcode.StockId;
            log.TargetStockNumber = barcode.StockNumber;
            log.TargetStockName = barcode.StockName;
            log.TargetStockLocId = barcode.StockLocId;
            log.TargetStockLocNumber = barcode.StockLocNumber;
            log.TargetStockLocName = barcode.StockLocName;
            logs.Add(log);
        }

        // Barcode updates and log inserts run as two separate commands.
        rep.Context.Updateable(barcodes).ExecuteCommand();
        rep.Context.Insertable(logs).ExecuteCommand();
    }

    /// <summary>自定义提交(子类实现)</summary>
    public virtual object CustomSubmit(long tranId, string key, object json)
    {
        // Any custom key reaching the base class raises an error.
        throw Oops.Bah(L.Text["不支持的提交[{0}]", key]);
    }

    #endregion
}
