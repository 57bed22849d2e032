/*
 * Base for bar code services over Kingdee bills. Subclasses implement PageAsync with their bill
 * query, and the helpers here add a stable order, restrict a query to chosen bill and entry ids,
 * apply an org filter and fill each row's made quantity. NewBarcodeAsync reloads the chosen rows
 * through PageAsync and splits each row's remaining quantity into unsaved codes. Build checks that
 * amounts stay within the source quantity, then numbers and inserts each code, updates made
 * quantities and syncs the batch under one build transaction id. The same operations are offered
 * to the bar model controller through explicit IBarModelService members.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Erp.Barcode;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System.Reflection;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 金蝶云星空单据条码服务基类：分页查询金蝶单据(带已制作数量)，按选中的单据行生成条码并保存；
/// 也是条码模型(BarModelController)按模型的 ModelServiceName 取用的条码模型服务
/// </summary>
public abstract class K3CloudBaseService<T> : IDynamicApiController, ITransient, IBarModelService where T : ErpPageInput, new()
{
    protected K3CloudBaseService(IServiceProvider serviceProvider)
    {
        // Services are resolved once here; GetService gives null for any that is not registered.
        ServiceProvider = serviceProvider;
        Rep = serviceProvider.GetService<SqlSugarRepository<BarBarcode>>();
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        UserManager = serviceProvider.GetService<UserManager>();
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 条码仓储
    /// </summary>
    protected SqlSugarRepository<BarBarcode> Rep { get; }

    protected K3CloudInterface K3CloudInterface { get; }

    protected UserManager UserManager { get; }

    /// <summary>
    /// 条码服务(编码规则生成条码号、制作数量)
    /// </summary>
    protected BarBarcodeService BarcodeService => ServiceProvider.GetService<BarBarcodeService>();

    /// <summary>
    /// The current user's id and name are stamped on each code that Build inserts.
    /// </summary>
    protected long CurUserId => UserManager.UserId;

    protected string CurUserName => UserManager.RealName;

    #region 查询

    /// <summary>
    /// 分页查询金蝶单据
    /// </summary>
    [HttpPost("page")]
    public abstract Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(T input);

    /// <summary>
    /// 分页查询单据表头：每张单据(FID)一行
    /// </summary>
    [HttpPost("pageHead")]
    public virtual async Task<SqlSugarPagedList<Dictionary<string, object>>> PageQueryHeadAsync(T input)
    {
        // Rows of one bill share an FID, and only the first row of each is kept. Rows without an
        // FID collapse into one. Total and TotalPages still count entry rows, as returned by
        // PageAsync.
        var page = await PageAsync(input);
        page.Items = page.Items.GroupBy(u => u.GetValueOrDefault("FID")?.ToString() ?? "").Select(u => u.First()).ToList();
        return page;
    }

    /// <summary>
    /// 分页查询；按单据内码、分录内码补充排序，使翻页稳定
    /// </summary>
    protected async Task<SqlSugarPagedList<Dictionary<string, object>>> PageQuery(QueryBillParam queryParam, string idFieldKey = "FID", string entryIdFieldKey = "")
    {
        // Appends the bill id and, when given, the entry id as tie-break orders after any existing
        // ones. A key already ordered in either direction, ignoring case, is skipped. Without a
        // unique order, pages could repeat or skip rows.
        foreach (var key in new[] { idFieldKey, entryIdFieldKey }.Where(u => !string.IsNullOrEmpty(u)))
        {
            if (!queryParam.Orders.Any(u => string.Equals(u.FieldKey, key, StringComparison.OrdinalIgnoreCase)))
            {
                queryParam.Orders.Add(new QueryOrder(key));
            }
        }
        var client = K3CloudInterface.GetK3CloudClient();
        // The count and the rows come from two separate queries on the same parameters.
        var total = await client.QueryBillDataTotalCount(queryParam);
        var rows = await client.QueryBillData(queryParam);
        // PageSize 0 means unpaged. The page size is then the row count, at least 1, so the
        // division below stays defined; for example, 7 rows give one page.
        var pageSize = queryParam.PageSize > 0 ? queryParam.PageSize : Math.Max(rows.Count, 1);
        // For example, total 25, PageSize 10 and PageNo 3 give TotalPages 3, HasPrevPage true and
        // HasNextPage false, because 30 is not below 25. PageNo 0 is shown as page 1.
        return new SqlSugarPagedList<Dictionary<string, object>>
        {
            Page = Math.Max(queryParam.PageNo, 1),
            PageSize = pageSize,
            Total = total,
            TotalPages = (total + pageSize - 1) / pageSize,
            Items = rows,
            HasPrevPage = queryParam.PageNo > 1,
            HasNextPage = queryParam.PageNo * pageSize < total,
        };
    }

    /// <summary>
    /// 按选中的单据内码与分录内码查询单据行(不分页)
    /// </summary>
    protected async Task<SqlSugarPagedList<Dictionary<string, object>>> ComboIdsQuery(QueryBillParam queryParam, List<ErpComboId> comboIds, string idFieldKey = "FID", string entryIdFieldKey = "")
    {
        // Each pick becomes "FID = 100" or, when both an entry field and an entry id are given,
        // "(FID = 100 AND FEntryID = 5)". A pick without an entry id matches every row of its
        // bill.
        var conditions = comboIds.Select(u => string.IsNullOrEmpty(entryIdFieldKey) || string.IsNullOrEmpty(u.EntryId)
            ? $"{idFieldKey} = {ToFilterValue(u.Id)}"
            : $"({idFieldKey} = {ToFilterValue(u.Id)} AND {entryIdFieldKey} = {ToFilterValue(u.EntryId)})").ToList();
        // With no picks, the filter "1 = 0" makes the query return nothing rather than every bill.
        // The pick filter is ANDed after any existing custom filter, which is wrapped in
        // parentheses.
        var comboFilter = conditions.Count == 0 ? "1 = 0" : $"({string.Join(" OR ", conditions)})";
        queryParam.CustomFilter = string.IsNullOrWhiteSpace(queryParam.CustomFilter) ? comboFilter : $"({queryParam.CustomFilter}) AND {comboFilter}";
        // Clearing the page number and size asks for all matching rows, as in the unpaged case of
        // PageQuery.
        queryParam.PageNo = 0;
        queryParam.PageSize = 0;
        var rows = await K3CloudInterface.GetK3CloudClient().QueryBillData(queryParam);
        // 结果行再按选中的内码核对
        var idAlias = AliasOf(queryParam.FieldKeys, idFieldKey);
        // A null entry alias means only the bill id is compared.
        var entryIdAlias = string.IsNullOrEmpty(entryIdFieldKey) ? null : AliasOf(queryParam.FieldKeys, entryIdFieldKey);
        if (idAlias != null)
        {
            // A row is kept when some pick has its bill id and either has no entry id or has the
            // same entry id as the row.
            rows = rows.Where(row => comboIds.Any(u => u.Id == row[idAlias]?.ToString()
                                                       && (entryIdAlias == null || string.IsNullOrEmpty(u.EntryId) || u.EntryId == row[entryIdAlias]?.ToString()))).ToList();
        }
        // All rows form one page, and PageSize is at least 1 even when nothing matches.
        return new SqlSugarPagedList<Dictionary<string, object>>
        {
            Page = 1, PageSize = Math.Max(rows.Count, 1), Total = rows.Count, TotalPages = 1, Items = rows,
        };
    }

    /// <summary>
    /// Numeric text is written unquoted, such as 100. Other text is single-quoted with inner quotes
    /// doubled, so a'b becomes 'a''b', and null becomes ''.
    /// </summary>
    private static string ToFilterValue(string value) => long.TryParse(value, out var id) ? id.ToString() : $"'{(value ?? "").Replace("'", "''")}'";

    /// <summary>
    /// 查询字段中原始字段为 fieldKey 的别名
    /// </summary>
    private static string AliasOf(List<string> fieldKeys, string fieldKey) =>
        fieldKeys.Where(u => string.Equals(K3CloudWebApiClient.GetOriginFieldName(u), fieldKey, StringComparison.OrdinalIgnoreCase))
            .Select(K3CloudWebApiClient.GetFieldAliasName).FirstOrDefault();

    /// <summary>
    /// 前端排序：排序字段为查询字段的别名时，按其原始字段排序；没有排序字段时返回 null
    /// </summary>
    protected QueryOrder GetOrderBy(T input, List<string> fieldKeys)
    {
        // A missing sort field, or one that matches no selected alias, gives null, so only
        // selected fields can be sorted on.
        if (string.IsNullOrWhiteSpace(input.Field)) return null;
        var fieldKey = fieldKeys.FirstOrDefault(u => string.Equals(K3CloudWebApiClient.GetFieldAliasName(u), input.Field, StringComparison.OrdinalIgnoreCase));
        if (fieldKey == null) return null;
        // Any Order other than input.DescStr sorts ascending.
        return new QueryOrder(K3CloudWebApiClient.GetOriginFieldName(fieldKey), input.Order == input.DescStr ? QueryOrderType.Desc : QueryOrderType.Asc);
    }

    /// <summary>
    /// 启用组织隔离时，只查询当前用户可访问的组织
    /// </summary>
    protected void AddOrgFilterByUser(QueryBillParam queryBillParam, string orgFieldKey)
    {
        // When isolation is off, no filter is added.
        if (!BarcodeService.IsEnableCloudOrgFilter()) return;
        var orgNumbers = BarcodeService.GetUserCloudOrgNumberByUserId();
        // A user with no orgs gets the single value "-1" instead of an empty list.
        if (orgNumbers.Count == 0) orgNumbers.Add("-1");
        queryBillParam.Filters.Add(new QueryFilter(orgFieldKey, QueryType.StdIn, orgNumbers));
    }

    /// <summary>
    /// 本服务生成的是包装(装箱单据)：已制作数量为该单据分录已装箱的数量
    /// </summary>
    protected virtual bool IsPackageBuild => false;

    /// <summary>
    /// 填写每行的已制作数量(MadeQty)：该单据分录未作废条码(装箱单据为未作废包装)的数量合计
    /// </summary>
    protected async Task FillMadeCountAsync(IEnumerable<Dictionary<string, object>> items, string sourceBillKey, Func<Dictionary<string, object>, string> getId, Func<Dictionary<string, object>, string> getEntryId)
    {
        // Items is enumerated once, so the rows written to are the same objects the ids were read
        // from.
        var rows = items.ToList();
        // Made quantities for all distinct bill ids of the rows are fetched in one call.
        var madeQtys = await BarcodeService.GetMadeQtyAsync(sourceBillKey, rows.Select(getId).Distinct().ToList(), IsPackageBuild);
        foreach (var row in rows)
        {
            // Lookups use the pair (bill id, entry id), with a null entry id becoming "". A row
            // with no match gets the default of the dictionary's value type.
            row["MadeQty"] = madeQtys.GetValueOrDefault((getId(row), getEntryId(row) ?? ""));
        }
    }

    #endregion

    #region 生成条码

    /// <summary>
    /// 按选中的单据行生成条码(未保存)：每行按 PerQty 拆分 TotalQty，未指定时为剩余可制作数量
    /// </summary>
    [HttpPost("newBarcode")]
    public virtual async Task<List<BarBarcode>> NewBarcodeAsync(ErpNewBarcodeInput input)
    {
        // A missing or empty ComboIds is rejected with ERP_1000 before any query.
        if (input.ComboIds == null || input.ComboIds.Count == 0)
        {
            throw Oops.Bah(ErpErrorCode.ERP_1000, nameof(input.ComboIds));
        }
        // Rows are reloaded through the subclass's PageAsync, with the picks set on a new input,
        // as one page of up to 10000 rows.
        var rows = await PageAsync(new T { ComboIds = input.ComboIds, Page = 1, PageSize = 10000 });
        var barcodes = new List<BarBarcode>();
        // 只取选中的单据行(FID、FEntryID)
        foreach (var row in rows.Items.Where(u => !u.ContainsKey("FID") || input.ComboIds.Any(c => c.Id == u["FID"]?.ToString()
                     && (string.IsNullOrEmpty(c.EntryId) || !u.ContainsKey("FEntryID") || c.EntryId == u["FEntryID"]?.ToString()))))
        {
            // The row filter lets rows without an FID through unchecked, and compares entry ids
            // only when the pick has one and the row has FEntryID. This scratch code is mapped
            // only to read the row's SourceQty and Qty.
            var line = new BarBarcode();
            NewBarcodeMapping(row, line);
            var madeQty = Convert.ToDecimal(row.GetValueOrDefault("MadeQty") ?? 0m);
            // Without TotalQty, the amount is SourceQty, or Qty when that is null, minus MadeQty;
            // for example, 100 − 30 = 70. Rows with nothing left are skipped. A given TotalQty
            // applies to every chosen row as it is.
            var totalQty = input.TotalQty ?? (line.SourceQty ?? line.Qty) - madeQty;
            if (totalQty <= 0) continue;
            // Without PerQty, the whole amount goes into one code per row.
            barcodes.AddRange(CreateNewBarcodes(row, input.PerQty ?? totalQty, totalQty));
        }
        return barcodes;
    }

    /// <summary>
    /// 由单据行生成条码：共 totalQty，每个条码 perQty，最后一个为余数
    /// </summary>
    protected List<BarBarcode> CreateNewBarcodes(Dictionary<string, object> row, decimal perQty, decimal totalQty)
    {
        // Every code is copied from one mapped template. SourceQty falls back to Qty so that the
        // over-quantity check has a limit, since codes without SourceQty are not checked.
        var template = new BarBarcode();
        NewBarcodeMapping(row, template);
        template.SourceQty ??= template.Qty;
        var list = new List<BarBarcode>();
        // A zero or negative per-code amount would never reduce the rest, so it becomes the whole
        // amount.
        if (perQty <= 0) perQty = totalQty;
        // For example, totalQty 25 with perQty 10 gives codes of 10, 10 and 5. A totalQty of 0 or
        // less gives no codes.
        for (var rest = totalQty; rest > 0; rest -= perQty)
        {
            // Mapster's Adapt creates a new object for each code, so the codes do not share one
            // instance.
            var barcode = template.Adapt<BarBarcode>();
            barcode.Qty = Math.Min(perQty, rest);
            list.Add(barcode);
        }
        return list;
    }

    /// <summary>
    /// 单据行映射到条码；子类按单据字段赋值
    /// </summary>
    protected virtual void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // FuncKey is the concrete service class name; BarcodePage later uses the same name to find
        // this service's codes.
        barcode.FuncKey = GetType().Name;
        barcode.Status = BarcodeStatus.Normal;
        // SourceQty is taken only from a non-null row value under that exact key, and
        // Convert.ToDecimal needs it to be numeric.
        if (billRow.TryGetValue("SourceQty", out var sourceQty) && sourceQty != null)
        {
            barcode.SourceQty = Convert.ToDecimal(sourceQty);
        }
    }

    /// <summary>
    /// 条码规则的默认值：条码属性为空时填写该属性默认(或第一个)编码规则的 "codeRuleId_规则Id"
    /// </summary>
    protected void FillBarcodeCodeRuleDefaultValue(IEnumerable<BarBarcodeCodeRule> barcodeCodeRules, BarBarcode barcode)
    {
        // One rule is kept per property: the default rule if there is one, since true sorts first
        // in descending order, otherwise the first rule listed.
        foreach (var rule in barcodeCodeRules.GroupBy(u => u.PropertyName).Select(u => u.OrderByDescending(v => v.IsDefault).First()))
        {
            var property = typeof(BarBarcode).GetProperty(rule.PropertyName ?? "");
            // Only string properties that are null or empty get filled. Unknown property names and
            // non-string properties are skipped.
            if (property?.PropertyType != typeof(string) || !string.IsNullOrEmpty((string)property.GetValue(barcode))) continue;
            // For example, rule 12 gives the value "codeRuleId_12".
            property.SetValue(barcode, $"codeRuleId_{rule.CodeRuleId}");
        }
    }

    /// <summary>
    /// 保存条码
    /// </summary>
    [HttpPost("build")]
    [UnitOfWork]
    public virtual Task<long> BuildAsync(BarBarcodeBuildInput input) => Build(input.Barcodes);

    /// <summary>
    /// 保存条码：检查超量，生成条码号，写入条码并更新制作数量，返回生成事务Id
    /// </summary>
    protected virtual async Task<long> Build(List<BarBarcode> barcodes)
    {
        // A missing or empty list is rejected with BARCODE_1000 before anything is written.
        if (barcodes == null || barcodes.Count == 0)
        {
            throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1000, nameof(barcodes));
        }
        // Quantities are checked against saved codes before any insert, so the codes being built
        // are counted only once.
        CheckBarcodeOverQty(barcodes);
        // One id tags the whole batch, is used for the sync and is returned.
        var buildTranId = YitIdHelper.NextId();
        foreach (var barcode in barcodes)
        {
            // A code keeps its non-zero Id; an Id of 0 gets a new Yitter id.
            barcode.Id = barcode.Id == 0 ? YitIdHelper.NextId() : barcode.Id;
            barcode.FuncKey ??= GetType().Name;
            barcode.BatchNo ??= "";
            // The batch number is cleared for codes without batch management. For codes with it,
            // the batch number is required and a missing one fails with BARCODE_1001, naming the
            // material.
            if (!barcode.IsBatchManage)
            {
                barcode.BatchNo = "";
            }
            else if (string.IsNullOrEmpty(barcode.BatchNo))
            {
                throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1001, barcode.MaterialNumber);
            }
            // Without shelf-life control, the period and both dates are cleared. With it,
            // ProduceDate is required, and ExpiryDate defaults to ProduceDate plus ExpPeriod days;
            // for example, a period of 30 gives an expiry 30 days after production. Both dates are
            // then cut to the day.
            if (!barcode.IsKfPeriod)
            {
                barcode.ExpPeriod = 0;
                barcode.ProduceDate = barcode.ExpiryDate = null;
            }
            else
            {
                if (barcode.ProduceDate == null)
                {
                    throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1002, barcode.MaterialNumber);
                }
                barcode.ExpiryDate ??= barcode.ProduceDate.Value.AddDays(barcode.ExpPeriod);
                barcode.ProduceDate = barcode.ProduceDate.Value.Date;
                barcode.ExpiryDate = barcode.ExpiryDate.Value.Date;
            }
            // Creation stamps use local time and the current user.
            barcode.CreateTime = DateTime.Now;
            barcode.CreateUserId = CurUserId;
            barcode.CreateUserName = CurUserName;
            barcode.BuildTranId = buildTranId;
            // AfterBarcodeGeneric runs after the number is generated, so subclasses can adjust it.
            // A code still without a number then fails with BARCODE_1004, before it is inserted.
            await BarcodeService.GenericNoAsync(barcode);
            AfterBarcodeGeneric(barcode);
            if (string.IsNullOrEmpty(barcode.Barcode))
            {
                throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1004);
            }
            await Rep.InsertAsync(barcode);
        }
        // Made quantities and the sync step run once, after every code has been inserted.
        await BarcodeService.CreateOrUpdateMadeQtyAsync(barcodes, true);
        await BarcodeService.SyncBuildBarcodeAsync(buildTranId);
        return buildTranId;
    }

    /// <summary>
    /// 生成条码号之后的处理
    /// </summary>
    protected virtual void AfterBarcodeGeneric(BarBarcode barcode)
    {
    }

    /// <summary>
    /// 检查制作数量：同一单据分录本次与已制作(未作废)的条码数量合计不能超过源单数量
    /// </summary>
    [NonAction]
    public void CheckBarcodeOverQty(List<BarBarcode> buildBars)
    {
        // Each group of bill key, bill id and entry id is checked against saved codes of that
        // entry that are not voided. For example, source 100, saved 60 and building 50 gives 110 >
        // 100, which throws with the bill number and line.
        foreach (var info in OverQtyInfos(buildBars))
        {
            var madeQty = Rep.AsQueryable()
                .Where(u => u.SourceBillKey == info.SourceBillKey && u.SourceBillId == info.SourceBillId && u.SourceBillEntryId == info.SourceBillEntryId && u.Status != BarcodeStatus.作废)
                .ToList().Sum(u => u.Qty);
            if (madeQty + info.Qty > info.SourceQty)
            {
                throw Oops.Bah(L.Text["单据[{0}]第{1}行：制作数量{2}加已制作数量{3}大于源单数量{4}", info.SourceBillNo, info.SourceBillEntrySeq, info.Qty, madeQty, info.SourceQty]);
            }
        }
    }

    /// <summary>
    /// 检查装箱数量：同一单据分录本次与已装箱(未作废)的数量合计不能超过源单数量；返回要装箱的条码
    /// </summary>
    protected List<BarBarcode> CheckPackageOverQty(List<BarBarcode> barcodes)
    {
        foreach (var info in OverQtyInfos(barcodes))
        {
            // Packages are matched by bill id and entry id only, without the bill key, and voided
            // packages are left out.
            var packedQty = Rep.Change<BarPackage>().AsQueryable()
                .Where(u => u.SourceBillId == info.SourceBillId && u.SourceBillEntryId == info.SourceBillEntryId && u.Status != (int)BarPackageStatus.已作废)
                .ToList().Sum(u => u.Qty);
            if (packedQty + info.Qty > info.SourceQty)
            {
                throw Oops.Bah(L.Text["单据[{0}]第{1}行：装箱数量{2}加已装箱数量{3}大于源单数量{4}", info.SourceBillNo, info.SourceBillEntrySeq, info.Qty, packedQty, info.SourceQty]);
            }
        }
        // Returns the same list it was given.
        return barcodes;
    }

    /// <summary>
    /// Codes without SourceQty or SourceBillId are not checked. A group's SourceQty, bill number
    /// and line come from its first code, while Qty is the sum over all codes in the group.
    /// </summary>
    private static IEnumerable<CheckBarcodeOverQtyInfo> OverQtyInfos(List<BarBarcode> barcodes) =>
        barcodes.Where(u => u.SourceQty != null && !string.IsNullOrEmpty(u.SourceBillId))
            .GroupBy(u => (u.SourceBillKey, u.SourceBillId, u.SourceBillEntryId))
            .Select(u => new CheckBarcodeOverQtyInfo
            {
                SourceBillKey = u.Key.SourceBillKey,
                SourceBillId = u.Key.SourceBillId,
                SourceBillEntryId = u.Key.SourceBillEntryId,
                SourceBillNo = u.First().SourceBillNo,
                SourceBillEntrySeq = u.First().SourceBillEntrySeq,
                SourceQty = u.First().SourceQty ?? 0,
                Qty = u.Sum(v => v.Qty),
            });

    #endregion

    #region 条码模型(BarModelController)

    /// <summary>
    /// The model's page input is converted into this service's input type through
    /// IBarModelService.PageInput.
    /// </summary>
    Task<SqlSugarPagedList<Dictionary<string, object>>> IBarModelService.BillPage(string modelKey, BarModelBillPageInput input)
        => PageAsync(IBarModelService.PageInput<T>(input));

    /// <summary>
    /// 条码模型的条码分页：本服务生成的条码(FuncKey 为服务类名)
    /// </summary>
    Task<SqlSugarPagedList<Dictionary<string, object>>> IBarModelService.BarcodePage(string modelKey, BarModelBarcodePageInput input)
        => ServiceProvider.GetRequiredService<BarModelService>().BarcodePage(GetType().Name, input);

    /// <summary>
    /// Bar model operations reuse this service's own methods.
    /// </summary>
    Task<List<BarBarcode>> IBarModelService.NewBarcode(string modelKey, ErpNewBarcodeInput input) => NewBarcodeAsync(input);

    /// <summary>
    /// The codes arrive as a JSON array. Null becomes an empty list, which Build then rejects with
    /// BARCODE_1000.
    /// </summary>
    Task<long> IBarModelService.Build(string modelKey, BarModelBuildInput input)
        => Build(JsonConvert.DeserializeObject<List<BarBarcode>>(input.Barcodes ?? "[]"));

    /// <summary>
    /// Print counts and voiding go straight to the bar code service by code ids.
    /// </summary>
    Task IBarModelService.UpdatePrintedQty(BarModelUpdatePrintedQtyInput input)
        => BarcodeService.UpdatePrintedQtyAsync(new UpdatePrintedQtyInput { BarcodeIds = input.BarcodeIds });

    Task IBarModelService.Disuse(BarModelDisuseInput input)
        => BarcodeService.DisuseAsync(new BarBarcodeDisuseInput { BarcodeIds = input.BarcodeIds });

    #endregion
}
