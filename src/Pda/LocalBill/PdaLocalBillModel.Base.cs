/*
 * Shared core of the local bill models, generic over source bill TS and target bill TT.
 * Initialization fills in default summary and scan settings. ScanBarcode hands each scan to the
 * configured operations in order, then RefreshShow rebuilds the display from the transaction's
 * data. Source bills are listed from approved rows and picked through GetBill. Their fields are
 * read by path lookups driven by the link parameters, which GetLinkParam builds anew on each call
 * from the model Key. Submit hooks are virtual, so concrete models can split, verify or follow up
 * a save.
 */
using System.Collections;
using System.Globalization;
using System.Reflection;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Enum;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// 本地单据模型的公共部分: 初始化, 显示, 源单(选择, 按单号, 列表), 链接参数的取值和写值, 扫描入口
/// </summary>
public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE>
{
    /// <summary>
    /// SourceRep and Repository resolve from this provider on every access instead of being cached.
    /// </summary>
    protected PdaLocalBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>源单仓储</summary>
    protected SqlSugarRepository<TS> SourceRep => App.GetService<SqlSugarRepository<TS>>(ServiceProvider);

    /// <summary>目标单仓储</summary>
    protected SqlSugarRepository<TT> Repository => App.GetService<SqlSugarRepository<TT>>(ServiceProvider);

    #region 初始化和显示

    /// <summary>默认的参数: 按物料匹配明细, 按源单分录汇总, 扫描顺序为 条码, 源单号</summary>
    public override void Initialization()
    {
        // Each default uses ??=, so settings already loaded into Config are kept and only missing
        // ones are filled.
        Config ??= new PdaLocalBillModelConfig();
        Config.BillParams ??= new PdaLocalBillModelParams();
        var p = Config.BillParams;
        // The default match pairs a source line's Material.Number with the scanned MaterialNumber.
        p.SummaryOperationFields ??= new List<PdaLocalBillSummaryOperationField>
        {
            new() { FieldName = "Material.Number", ScanFieldName = "MaterialNumber" }
        };
        p.SummaryBillFields ??= new List<PdaLocalBillSummaryBillField>
        {
            new() { FieldName = "SrcBillId" }, new() { FieldName = "SrcBillEntryId" }, new() { FieldName = "BatchNo" },
            new() { FieldName = "WhAreaId" }, new() { FieldName = "WhLocId" }
        };
        p.SummaryBillQtyFields ??= new List<PdaLocalBillSummaryBillField>();
        p.SummaryDetailShowFields ??= new List<PdaLocalBillSummaryDetailShowField>();
        // Order matters: ScanBarcode stops at the first operation that sets IsResult, so the
        // barcode operation is tried before the source bill number.
        p.ScanBarcodeOperations ??= new List<IPdaLocalBillScanBarcodeOperation>
        {
            new PdaLocalBillScanBarcodeOperation(ServiceProvider),
            new Scan.LocalBill.PdaLocalBillScanSourceBillOperation(ServiceProvider)
        };
    }

    /// <summary>新单据: 带出当前用户的显示设置</summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The cast expects PdaLocalBillData; any other data type throws InvalidCastException.
        var data = (PdaLocalBillData)pdaData;
        data.BillModelKey = Key;
        data.DataShow.TranId = data.TranId;
        data.DataShow.UserId = data.UserId;
        // Blocks synchronously on the async config read; a missing user config leaves finished
        // lines shown (false).
        var userConfig = GetUserConfig<PdaLocalBillDataUserConfig>().GetAwaiter().GetResult();
        data.IsHideFinishScanQty = userConfig?.IsHideFinishScanQty ?? false;
    }

    /// <summary>刷新显示: 单据头, 明细(含包含的条码和链接参数的明细内容), 条码, 货位, 源单号</summary>
    public override void RefreshShow(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        var pdaShow = GetPdaShow(tranId);
        // Head values are formatted column by column; a missing schema leaves the head untouched,
        // and keys are overwritten rather than cleared.
        foreach (var b in Config.BillSchema?.DestHead ?? new List<PdaLocalBillColumn>())
        {
            pdaShow.DestData.Head[b.Fieldname] = GetFormatTypeValue(b, pdaData.ScanHead[b.Fieldname]);
        }

        // Details and barcodes are cleared first, so each refresh replaces these lists instead of
        // appending to them.
        pdaShow.DestData.Details.Clear();
        foreach (var sd in GetTotalShowDetails(tranId, pdaData.ScanDetails))
        {
            pdaShow.DestData.Details.Add(SetDetailValueShow(tranId, pdaData.DetailIncludeBarcodes, sd));
        }

        // One bill number per loaded source head, in load order.
        pdaShow.SourceBill = pdaData.SourceHeads.Select(r => r.SrcBillNo).ToList();
        pdaShow.Barcodes.Clear();
        foreach (var b in pdaData.BarcodeList)
        {
            var show = new PdaBarcodeShowInfo { Properties = new Dictionary<string, object>() };
            foreach (var item in Config.BillSchema?.Barcode ?? new List<PdaLocalBillColumn>())
            {
                show.Properties[item.Fieldname] = GetFormatTypeValue(item, GetExtensionObj(b.CalcBarcode, item.Fieldname));
            }
            // Up to six decimals without trailing zeros, so 2.500 shows as 2.5.
            show.ScanQty = $"{b.CalcBarcode.ScanQty:0.######}";
            show.Qty = $"{b.Barcode.Qty:0.######}";
            show.BarcodeId = $"{b.Barcode.Id}";
            show.DetailId = b.DetailId;
            show.Title = b.Barcode.Barcode;
            show.SubTitle = b.Barcode.Material?.Name;
            // Joins area and location ids with an underscore, e.g. 12_34; StockValue shows the
            // names as Area[Loc].
            show.StockKey = b.CalcBarcode.WhAreaId + "_" + b.CalcBarcode.WhLocId;
            show.StockValue = $"{b.CalcBarcode.WhAreaName}[{b.CalcBarcode.WhLocName}]";
            // Reads scanned over total, e.g. 3/10.
            show.Value = $"{b.CalcBarcode.ScanQty:0.######}/{b.Barcode.Qty:0.######}";
            pdaShow.Barcodes.Add(show);
        }

        // An empty area id clears the stock line; otherwise the area and location each show as
        // [number]name.
        pdaShow.Stock = IsEmptyValue(pdaData.StockInfo.WhAreaId) ? "" :
            $"[{pdaData.StockInfo.WhAreaNumber}]{pdaData.StockInfo.WhAreaName} - [{pdaData.StockInfo.WhLocNumber}]{pdaData.StockInfo.WhLocName}";
        pdaShow.IsHideFinishScanQty = pdaData.IsHideFinishScanQty;
    }

    /// <summary>显示的明细: 隐藏完成时不显示已扫满的行</summary>
    public virtual List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
    {
        // Hiding keeps new rows and rows with ScanQty below Qty: a line with Qty 10 disappears
        // once ScanQty reaches 10. Without hiding, the same list instance is returned.
        var pdaData = GetPdaData(tranId);
        return pdaData.IsHideFinishScanQty ? scanDetails.Where(r => r.IsNew || r.ScanQty < r.Qty).ToList() : scanDetails;
    }

    /// <summary>明细的显示: 物料, 数量, 包含的条码和链接参数的明细内容</summary>
    protected virtual PdaLocalBillDetailShowInfo SetDetailValueShow(long tranId, Dictionary<string, List<PdaLocalBillIncludeBarcode>> detailIncludeBarcodes, PdaLocalBillScanDetail detail)
    {
        // OverQty is the excess above Qty and never negative: ScanQty 12 with Qty 10 gives 2, and
        // ScanQty 8 gives 0. A null DetailId looks up the empty key and finds no barcodes.
        var show = new PdaLocalBillDetailShowInfo
        {
            DetailId = detail.DetailId,
            Title = $"[{detail.MaterialNumber}]{detail.MaterialName}",
            ScanQty = detail.ScanQty,
            Qty = detail.Qty,
            IsNew = detail.IsNew,
            OverQty = Math.Max(detail.ScanQty - detail.Qty, 0),
            IncludeBarcodes = detailIncludeBarcodes.TryGetValue(detail.DetailId ?? "", out var barcodes)
                ? barcodes.Select(r => r.PdaBarcode.Barcode?.Barcode).ToList() : new List<string>(),
            Contents = new List<PdaLocalBillDetailContent>()
        };
        PdaFields.CopyTo(detail, show, nameof(PdaLocalBillDetailShowInfo.Contents), nameof(PdaLocalBillDetailShowInfo.IncludeBarcodes), nameof(PdaLocalBillDetailShowInfo.Title));
        // Each configured content adds one titled value, read from the detail by its scan field
        // name; null DetailContents adds none.
        foreach (var content in GetLinkParam(tranId).DetailContents ?? new List<LocalBillContentInfo>())
        {
            show.Contents.Add(new PdaLocalBillDetailContent { Title = content.Title, Col = content.Col, Value = FormatValue(detail[content.ScanFiledName]) });
        }

        return show;
    }

    /// <summary>条码计算字段的值(可为 a.b 的路径, 先找属性后找扩展字段)</summary>
    protected object GetExtensionObj(PdaLocalBillCalcBarcode calcBarcode, string fieldName) =>
        GetLocalBillValue(fieldName.Split('.'), calcBarcode);

    /// <summary>按列的类型格式化显示的值</summary>
    protected string GetFormatTypeValue(PdaColumn column, object value) => column?.Type switch
    {
        "date" when value is DateTime d => d.ToString("yyyy-MM-dd"),
        "datetime" when value is DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss"),
        _ => FormatValue(value)
    };

    /// <summary>
    /// Numbers use the invariant culture with up to six decimals (1.5000 gives 1.5), dates use a
    /// fixed pattern, null becomes empty, and anything else uses its ToString.
    /// </summary>
    private static string FormatValue(object value) => value switch
    {
        null => "",
        decimal m => m.ToString("0.######", CultureInfo.InvariantCulture),
        double f => f.ToString("0.######", CultureInfo.InvariantCulture),
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss"),
        _ => value.ToString()
    };

    #endregion

    #region 链接参数

    /// <summary>本模型的链接参数(Key 与模型相同, 经本地单据设置解释)</summary>
    protected ILocalBillLinkParam GetLinkParam(long tranId) => new LocalBillLinkService(ServiceProvider, Key).LinkParam;

    /// <summary>源单字段的值: "Entries.X.Y" 取第 i 行分录, "源单类名.X" 或 "X" 取单据头</summary>
    protected object GetLocalBillValue(ILocalBillLinkParam linkParam, string localBillFiledName, TS bill, object list, int i)
    {
        var path = localBillFiledName.Split('.').ToList();
        // Trace StkTask.Entries.Qty with TS = StkTask: the class prefix is dropped, Entries
        // matches SourceEntryName, and Qty is read from entry i.
        if (path.Count > 1 && path[0] == typeof(TS).Name) path.RemoveAt(0);
        if (path.Count > 1 && path[0] == linkParam.SourceEntryName)
        {
            // An index past the end, or a list that is not an IList, gives a null entry, so the
            // value is null rather than an exception.
            var entry = list is IList entries && i < entries.Count ? entries[i] : null;
            return GetLocalBillValue(path.Skip(1).ToArray(), entry);
        }

        // Any other path, including a single name such as BillNo, is read from the head bill.
        return GetLocalBillValue(path.ToArray(), bill);
    }

    /// <summary>按路径取值(属性不分大小写, 扩展对象也找扩展字段), 路径上为空时为 null</summary>
    protected object GetLocalBillValue(string[] path, object obj)
    {
        // Each step uses the extension object's indexer, a dictionary lookup, or a
        // case-insensitive public property. A null or missing step ends in null, e.g.
        // Material.Name when Material is null.
        foreach (var name in path)
        {
            if (obj == null) return null;
            obj = obj switch
            {
                ExtensionObject ext => ext[name],
                IDictionary<string, object> dic => dic.TryGetValue(name, out var v) ? v : null,
                _ => obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(obj)
            };
        }

        return obj;
    }

    /// <summary>计算字段: 第一个字段的值, 依次减去(Sub)其余字段的值</summary>
    protected object GetLocalBillCalcQty(ILocalBillLinkParam linkParam, LocalBillQtyCalcMapping calcMapping, TS bill, object list, int i)
    {
        // Stays null until the first field, which is taken as is whatever its CalcType. Later
        // fields are subtracted for Sub and added otherwise, so Qty 10 then ExecQty 4 marked Sub
        // gives 6. Missing values count as 0, and no fields at all gives 0.
        decimal? result = null;
        foreach (var field in calcMapping.CalcFieldNames ?? new List<LocalBillCalcFieldMapping>())
        {
            // Convert.ToDecimal throws for values it cannot convert, such as non-numeric text.
            var value = Convert.ToDecimal(GetLocalBillValue(linkParam, field.LocalBillFiledName, bill, list, i) ?? 0m);
            result = result == null ? value : field.CalcType == LocalBillCalcType.Sub ? result - value : result + value;
        }

        return result ?? 0m;
    }

    /// <summary>写字段(按属性类型转换值; 扩展对象没有该属性时写扩展字段)</summary>
    protected void SetObjectValue(object obj, object value, string fieldName)
    {
        // A null target or an empty name returns without doing anything.
        if (obj == null || string.IsNullOrEmpty(fieldName)) return;
        if (obj is ExtensionObject ext)
        {
            // Any ExtensionObject takes the value through its indexer, unconverted.
            ext[fieldName] = value;
            return;
        }

        var prop = obj.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        // Properties are matched case-insensitively; unknown or read-only ones are skipped
        // silently.
        if (prop == null || !prop.CanWrite) return;
        // Empty text becomes null for non-string properties, so an empty scan value on a number or
        // date property is converted as null.
        if (value is string s && s.Length == 0 && prop.PropertyType != typeof(string)) value = null;
        prop.SetValue(obj, PdaFields.ConvertTo(value, prop.PropertyType));
    }

    #endregion

    #region 源单

    /// <summary>源单列表: 已审核的源单(链接参数的源单类型), 按单号查找</summary>
    public override Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input) =>
        QueryBillList(input, r => new PdaLookupOutput { Key = $"{r.Id}", Title = r.BillNo, SubTitle = $"{r.Date:yyyy-MM-dd}" });

    /// <summary>源单列表, 每张源单按 selector 显示</summary>
    protected async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input, Func<TS, PdaLookupOutput> selector)
    {
        // Without configured types every approved bill is listed, and so is every bill when TS has
        // neither BillType nor is StkTask, because typeProp is then null.
        var billTypes = GetLinkParam(input.TranId).SourceBillTypes ?? new List<string>();
        // a task has no bill type of its own: the links list the types of its source requests (SrcBillType)
        var typeProp = typeof(TS).GetProperty("BillType") ?? (typeof(TS) == typeof(StkTask) ? typeof(TS).GetProperty(nameof(StkTask.SrcBillType)) : null);
        // Status and keyword filter in the database; the type filter and paging run in memory over
        // all matches, so Total counts rows after type filtering.
        var list = (await SourceRep.AsQueryable()
                .Where(r => r.DocumentStatus == DocumentStatus.Approved)
                .WhereIF(!string.IsNullOrEmpty(input.Keyword), r => r.BillNo.Contains(input.Keyword))
                .OrderByDescending(r => r.Id).ToListAsync())
            .Where(r => billTypes.Count == 0 || typeProp == null || billTypes.Contains($"{typeProp.GetValue(r)}"))
            .ToList();
        // TotalPages rounds up: 21 rows at PageSize 10 give 3. Page is 1-based, so page 3 skips 20
        // rows.
        return new SqlSugarPagedList<PdaLookupOutput>
        {
            Page = input.Page,
            PageSize = input.PageSize,
            Total = list.Count,
            TotalPages = (list.Count + input.PageSize - 1) / input.PageSize,
            Items = list.Skip((input.Page - 1) * input.PageSize).Take(input.PageSize)
                .Select(selector).ToList()
        };
    }

    /// <summary>按单号选择源单</summary>
    public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input) => await GetBill(input);

    /// <summary>选择源单: 读取源单的头和明细(按链接参数), 加入单据</summary>
    public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
    {
        // A null head ends with null and changes nothing; otherwise the single head and its
        // details go to SetSourceInfo, and the updated data is returned.
        var (head, details) = await CreateDetail(input, isException);
        if (head == null) return null;
        SetSourceInfo(input.TranId, new List<PdaLocalBillSourceHead> { head }, details, null);
        return GetPdaData(input.TranId);
    }

    /// <summary>源单分录(子类可筛选或补充)</summary>
    protected virtual Task<object> GetBillEntries(PdaLocalBillLookSelectInput input, object entries) => Task.FromResult(entries);

    /// <summary>校验源单明细: 去掉没有可扫描数量的行(没有可扫描的行且 isException 时报错)</summary>
    protected virtual List<PdaLocalBillSourceDetail> VerifyScanDetails(long tranId, List<PdaLocalBillSourceDetail> scanDetails, bool isException = true)
    {
        // Lines with Qty 0 or less are dropped. The error fires only when lines existed and all
        // were dropped, so an empty source passes with an empty result.
        var result = scanDetails.Where(r => r.Qty > 0).ToList();
        if (result.Count == 0 && scanDetails.Count > 0 && isException)
        {
            throw Oops.Bah(L.Text["源单没有可扫描的明细"]);
        }

        return result;
    }

    #endregion

    #region 扫描

    /// <summary>扫描: 依次交给扫码业务(库位, 条码, 源单号...), 都不处理时报错</summary>
    public override Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        // A null ext becomes an empty object, so operations always receive one.
        var args = new PdaLocalBillScanBarcodeArgs { TranId = tranId, Key = Key, BarcodeString = barcode, Barcodes = new List<BdBarcode>(), IsRepeat = isRepeat, Ext = ext ?? new ExtensionObject() };
        // Null operations are skipped, and the loop stops at the first one that sets IsResult.
        foreach (var operation in Config.BillParams.ScanBarcodeOperations.Where(r => r != null))
        {
            operation.Operation(args);
            if (args.IsResult) break;
        }

        // When no operation handles the scan it fails with the scanned text, and the display is
        // not refreshed.
        if (!args.IsResult)
        {
            throw Oops.Bah(L.Text["没有找到条码或单据[{0}]", barcode]);
        }

        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    #endregion

    #region 提交

    /// <summary>提交目标单(子类可按源单拆分提交)</summary>
    protected virtual Task<PdaSubmitMessage> HandleSubmit(long tranId, ILocalBillLinkParam linkParam, TT submitObj, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails) =>
        OnHandleSave(tranId, linkParam, submitObj, summaryDetails);

    /// <summary>校验提交对象的配置</summary>
    protected virtual void VerifyConfigParameter(long tranId, TT submitObj)
    {
        // Only a null submit object is rejected here; overrides add their own checks.
        if (submitObj == null) throw Oops.Bah(L.Text["没有提交的单据"]);
    }

    /// <summary>保存前的校验</summary>
    protected virtual Task OnVerifySubmit(long tranId, TT submitObj) => Task.CompletedTask;

    /// <summary>保存后(成功或失败)</summary>
    protected virtual Task OnHandleSubmit(long tranId, TT submitObj, PdaSubmitMessage result) => Task.CompletedTask;

    #endregion
}
