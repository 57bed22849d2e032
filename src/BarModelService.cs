/*
 * Resolves a bar model by key through BarModelManageService and uses it to page source bill rows,
 * turn selected rows into unsaved barcodes, save barcodes with an optional quantity cap, and page,
 * print-count or disuse saved barcodes. BillPage builds a query parameter from the model's
 * BillDataQuery, lets a subclass adjust it in BeforeBillPage, then runs it through an
 * IBarBillDataQuery picked by the query type's name. NewBarcode reuses BillPage for the chosen
 * rows, maps each row through NewBarcodeMapping and subtracts quantities already made. Build
 * checks the same made sums again before BarBarcodeService saves. Virtual hooks let subclasses
 * change mapping, filters and query parameters.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Application.Erp.Barcode.Dto;
using Newtonsoft.Json;

namespace Lanvirex.Application;

/// <summary>
/// 条码模型服务：按条码模型（SysModelBar）查询来源单据、由单据行新建条码、生成、查询、作废条码。
/// 子类按单据覆盖映射与查询钩子，以类名（或 [Injection(Named)]）注册，模型的 ModelServiceName 指向它
/// </summary>
public class BarModelService : IBarModelService, ITransient
{
    public BarModelService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// These three properties call App.GetService on ServiceProvider each time they are read,
    /// rather than holding the services in fields.
    /// </summary>
    protected BarModelManageService BarModelManageService => App.GetService<BarModelManageService>(ServiceProvider);

    protected BarBarcodeService BarcodeService => App.GetService<BarBarcodeService>(ServiceProvider);

    protected SqlSugarRepository<BarBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);

    /// <summary>
    /// 来源单据分页：按模型的查询方式与内容取单据数据
    /// </summary>
    public virtual Task<SqlSugarPagedList<Dictionary<string, object>>> BillPage(string modelKey, BarModelBillPageInput input)
    {
        // The direct cast throws InvalidCastException when the registered model is not a BarModel.
        var model = (BarModel)BarModelManageService.GetModel(modelKey);
        // A model without a BillDataQuery cannot list bills, so the call fails with BarModel1003
        // carrying the key.
        var dataQuery = model.BillDataQuery ?? throw Oops.Bah(BarErrorCode.BarModel1003, modelKey);
        // Only the first OrderBys entry is used; when there is none, an ordering is built from
        // input.Field.
        var queryParam = new BarBillDataQueryParam
        {
            QueryContent = dataQuery.Content,
            IdFieldName = dataQuery.IdFieldName,
            EntryIdFieldName = dataQuery.EntryIdFieldName,
            Conditions = input.Conditions,
            ComboIds = input.ComboIds,
            OrderBy = input.OrderBys.FirstOrDefault() ?? new QueryOrderBy(input.Field),
            Page = input.Page,
            PageSize = input.PageSize,
        };
        // The hook runs before the query implementation is resolved, so a subclass can change
        // conditions, paging or ordering in queryParam.
        BeforeBillPage(modelKey, input, queryParam);
        // The implementation is looked up by name, using the string form of dataQuery.Type.
        var billDataQuery = ServiceProvider.GetService<INamedServiceProvider<IBarBillDataQuery>>().GetRequiredService<ITransient>(dataQuery.Type.ToString());
        // Query runs synchronously, and its result is wrapped in a completed task.
        return Task.FromResult(billDataQuery.Query(queryParam));
    }

    /// <summary>
    /// 条码分页：该模型生成的条码
    /// </summary>
    public virtual async Task<SqlSugarPagedList<Dictionary<string, object>>> BarcodePage(string modelKey, BarModelBarcodePageInput input)
    {
        // Column metadata for BarBarcode drives selection, filtering and ordering by field name.
        var columnInfos = new DefaultQueryDefine().GetQueryColumnInfos(BarcodeRep.Context, typeof(BarBarcode));
        var query = BarcodeRep.Context.Queryable<object>();
        // At most one column whose table is the root table is passed to FillJoin.
        query.FillJoin(columnInfos.Values.Where(u => u.TableInfo?.IsRootTable == true).Take(1).ToList());
        // An empty FieldNames list selects every known column.
        query.Select(columnInfos, input.FieldNames.Count > 0 ? input.FieldNames : columnInfos.Keys.ToList());
        // The model conditions come from the overridable BarcodeModelConditions and are combined
        // with IsDelete equals false, so soft-deleted barcodes are excluded.
        query.Where(columnInfos, [.. BarcodeModelConditions(modelKey), new QueryCondition(nameof(EntityBase.IsDelete), DataQueryOp.Equals, false)]);
        if (input.Conditions.Count > 0) query.Where(columnInfos, input.Conditions);
        // The hook runs after the base and caller conditions and before ordering.
        BeforeBarcodePage(modelKey, input, query);
        // When the caller gives no ordering, the newest Id comes first.
        if (input.OrderBys.Count > 0) query.OrderBy(columnInfos, input.OrderBys);
        else query.OrderBy(columnInfos, new QueryOrderBy(nameof(BarBarcode.Id), QuerySortType.Desc));
        return await query.ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 由选中的单据行新建条码（未保存）：每行可生成数量为单据数量减去已生成数量，按每个条码数量拆分
    /// </summary>
    public virtual async Task<List<BarBarcode>> NewBarcode(string modelKey, ErpNewBarcodeInput input)
    {
        // At least one selected row id is required.
        if (input.ComboIds == null || input.ComboIds.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.ComboIds));
        // A model without ModelParams falls back to the defaults of a new BarModelParams.
        var modelParams = BarModelManageService.GetModel(modelKey).ModelParams ?? new BarModelParams();
        // Rows come through BillPage, including its BeforeBillPage hook, limited to the selected
        // ComboIds and read as one page of up to 10000 rows.
        var rows = await BillPage(modelKey, new BarModelBillPageInput { ComboIds = input.ComboIds, Page = 1, PageSize = 10000 });
        var result = new List<BarBarcode>();
        foreach (var row in rows.Items)
        {
            // Mapping may overwrite template values such as FuncKey when the row has a matching
            // non-enum field.
            var template = new BarBarcode { FuncKey = modelKey, Status = BarcodeStatus.Normal, BarcodeType = modelParams.DefaultBarcodeType };
            NewBarcodeMapping(modelKey, row, template);
            // The row quantity comes from the model's quantity field; if that field is unset or
            // null in the row, the Qty mapped onto the template is used.
            var rowQty = GetDecimal(row, modelParams.BillDataQtyFieldName) ?? template.Qty;
            // SourceQty keeps a mapped value and otherwise takes the row quantity; Build later
            // caps against it.
            template.SourceQty ??= rowQty;
            // This sums the saved barcodes of this model for the same source bill and entry,
            // leaving out disused ones.
            var madeQty = await BarcodeRep.AsQueryable()
                .Where(u => u.FuncKey == modelKey && u.SourceBillId == template.SourceBillId && u.SourceBillEntryId == template.SourceBillEntryId && u.Status != BarcodeStatus.Disused)
                .SumAsync(u => u.Qty);
            // For example, a row quantity of 100 with 30 already made and no TotalQty leaves 70 to
            // split.
            var totalQty = input.TotalQty ?? rowQty - madeQty;
            // The per-barcode quantity is taken in this order: input.PerQty, then the row's
            // per-barcode field, then the model default.
            var perQty = input.PerQty ?? GetDecimal(row, modelParams.PerBarcodeQtyFieldName) ?? modelParams.DefaultPerBarcodeQty;
            // A zero or negative per quantity puts the whole total on one barcode; otherwise rest
            // would never decrease and the loop would not end.
            if (perQty <= 0) perQty = totalQty;
            // For example, a total of 70 split by 30 yields 30, 30 and 10; a total of zero or less
            // yields no barcodes for the row.
            for (var rest = totalQty; rest > 0; rest -= perQty)
            {
                // Each barcode is a new BarBarcode adapted from the template, so each one's Qty is
                // set on its own.
                var barcode = template.Adapt<BarBarcode>();
                barcode.Qty = Math.Min(perQty, rest);
                result.Add(barcode);
            }
        }
        return result;
    }

    /// <summary>
    /// 生成（保存）条码；模型要求严格控制时，每个来源单据行的条码数量不能超过单据数量
    /// </summary>
    public virtual async Task<long> Build(string modelKey, BarModelBuildInput input)
    {
        // Null input, or JSON null, becomes an empty list.
        var barcodes = JsonConvert.DeserializeObject<List<BarBarcode>>(input.Barcodes ?? "[]") ?? [];
        // Unlike NewBarcode, a model without ModelParams skips the strict check.
        var modelParams = BarModelManageService.GetModel(modelKey).ModelParams;
        foreach (var barcode in barcodes)
            barcode.FuncKey ??= modelKey;
        if (modelParams?.IsStrictControlMadeQty == true)
        {
            // Only barcodes that carry a SourceQty are checked, grouped by source bill and entry;
            // the cap is the first group member's SourceQty.
            foreach (var group in barcodes.Where(u => u.SourceQty != null).GroupBy(u => (u.SourceBillId, u.SourceBillEntryId)))
            {
                var madeQty = await BarcodeRep.AsQueryable()
                    .Where(u => u.FuncKey == modelKey && u.SourceBillId == group.Key.SourceBillId && u.SourceBillEntryId == group.Key.SourceBillEntryId && u.Status != BarcodeStatus.Disused)
                    .SumAsync(u => u.Qty);
                // For example, 60 already made plus new barcodes of 30 and 20 makes 110, which
                // exceeds a SourceQty of 100 and throws.
                if (madeQty + group.Sum(u => u.Qty) > group.First().SourceQty)
                    throw Oops.Bah(L.Text["来源单据: {0} 生成数量超过单据数量 {1}", group.First().SourceBillNo, group.First().SourceQty]);
            }
        }
        // Saving, and the returned number, come from BarBarcodeService.BuildAsync.
        return await BarcodeService.BuildAsync(new BarBarcodeBuildInput { Barcodes = barcodes });
    }

    public virtual Task UpdatePrintedQty(BarModelUpdatePrintedQtyInput input)
        => BarcodeService.UpdatePrintedQtyAsync(new UpdatePrintedQtyInput { BarcodeIds = input.BarcodeIds });

    public virtual Task Disuse(BarModelDisuseInput input)
        => BarcodeService.DisuseAsync(new BarBarcodeDisuseInput { BarcodeIds = input.BarcodeIds });

    /// <summary>
    /// 单据行映射到条码：单据字段与条码属性同名（不区分大小写）时复制
    /// </summary>
    protected virtual void NewBarcodeMapping(string modelKey, Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // Only writable BarBarcode properties are candidates; row keys are matched ignoring case,
        // and the first match is used.
        foreach (var property in typeof(BarBarcode).GetProperties().Where(u => u.CanWrite))
        {
            var key = billRow.Keys.FirstOrDefault(u => u.Equals(property.Name, StringComparison.OrdinalIgnoreCase));
            // A missing key or a null value leaves the template's value unchanged.
            if (key == null || billRow[key] == null) continue;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // Enums and types other than primitives, string, decimal and DateTime are skipped.
            if (type.IsEnum || !(type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))) continue;
            // Convert.ChangeType throws when the value cannot be converted, for example a
            // non-numeric string going into a decimal property.
            property.SetValue(barcode, Convert.ChangeType(billRow[key], type));
        }
    }

    /// <summary>
    /// 单据查询前，可改查询参数
    /// </summary>
    protected virtual void BeforeBillPage(string modelKey, BarModelBillPageInput input, BarBillDataQueryParam queryParam)
    {
    }

    /// <summary>
    /// 条码分页只列该模型生成的条码（FuncKey 为模型 key）；不生成条码的查询模型可去掉此条件
    /// </summary>
    protected virtual List<QueryCondition> BarcodeModelConditions(string modelKey)
        => [new QueryCondition(nameof(BarBarcode.FuncKey), DataQueryOp.Equals, modelKey)];

    /// <summary>
    /// 条码查询前，可加条件
    /// </summary>
    protected virtual void BeforeBarcodePage(string modelKey, BarModelBarcodePageInput input, ISugarQueryable<object> query)
    {
    }

    /// <summary>
    /// An empty field name, a missing key or a null value returns null, so callers fall through to
    /// their next default; keys are matched ignoring case.
    /// </summary>
    private static decimal? GetDecimal(Dictionary<string, object> row, string fieldName)
    {
        if (string.IsNullOrEmpty(fieldName)) return null;
        var key = row.Keys.FirstOrDefault(u => u.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
        return key != null && row[key] != null ? Convert.ToDecimal(row[key]) : null;
    }
}
