/*
 * Base for ERP bill barcode services. A subclass supplies PageAsync, which can be built from the
 * static SQL helpers here, and NewBarcodeMapping for its bill fields. Where, Like and
 * ComboIdsWhere produce parameterized condition fragments. PageQuery runs the SQL through
 * ErpInterface as a count plus a ROW_NUMBER window. FillMadeCountAsync adds MadeQty from stored
 * barcodes. The explicit IBarModelService members reuse PageAsync and NewBarcodeMapping to split
 * selected rows into unsaved barcodes, and pass build, printed-quantity and disuse calls to
 * BarBarcodeService.
 */
using System.Text.RegularExpressions;
using Admin.NET.Core;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 金蝶K3 WISE单据条码服务基类：按 SQL 分页查询K3 WISE单据(带已制作数量)，单据行映射到条码；
/// 也是条码模型(BarModelController)按模型的 ModelServiceName 取用的条码模型服务
/// </summary>
public abstract class K3WiseBaseService<T> : ITransient, IBarModelService where T : ErpPageInput, new()
{
    protected K3WiseBaseService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        Rep = serviceProvider.GetService<SqlSugarRepository<BarBarcode>>();
        ErpInterface = serviceProvider.GetService<ErpInterface>();
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 条码仓储
    /// </summary>
    protected SqlSugarRepository<BarBarcode> Rep { get; }

    protected ErpInterface ErpInterface { get; }

    protected BarBarcodeService BarcodeService => ServiceProvider.GetService<BarBarcodeService>();

    /// <summary>
    /// 分页查询K3 WISE单据
    /// </summary>
    [HttpPost("page")]
    public abstract Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(T input);

    /// <summary>
    /// 单据行映射到条码；子类按单据字段赋值
    /// </summary>
    protected virtual void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // FuncKey is the concrete class name. BarcodePage below passes the same name to
        // BarModelService to list this service's barcodes.
        barcode.FuncKey = GetType().Name;
        barcode.Status = BarcodeStatus.Normal;
    }

    /// <summary>
    /// 前端排序，如 "FBillNo DESC"；没有排序字段(或不是字段名)时返回 null
    /// </summary>
    protected string GetOrderBy(T input) =>
        string.IsNullOrWhiteSpace(input.Field) || !Regex.IsMatch(input.Field, @"^\w+$")
            ? null
            : $"{input.Field} {(input.Order == input.DescStr ? "DESC" : "ASC")}";

    /// <summary>
    /// 分页查询 SQL 的结果：按 orderBy 排序后取第 page 页；SQL 中的值以 @参数 传入
    /// </summary>
    protected SqlSugarPagedList<Dictionary<string, object>> PageQuery(string sql, string orderBy, int pageSize, int page, params SugarParameter[] parameters)
    {
        // A non-positive page size falls back to 20, and a page below 1 falls back to page 1.
        pageSize = pageSize > 0 ? pageSize : 20;
        page = Math.Max(page, 1);
        // The count runs the same SQL and parameters as a subquery, so the total covers all
        // matching rows, not just this page.
        var total = Convert.ToInt32(ErpInterface.QueryData($"SELECT COUNT(1) AS _Count FROM ({sql}) AS table1", parameters).Rows[0]["_Count"]);
        // Rows are numbered by orderBy, and the window keeps numbers above pageSize*(page-1) up to
        // pageSize*page. Page 3 at 20 per page keeps rows 41 to 60.
        var rows = ErpInterface.QueryData($@"SELECT * FROM (
    SELECT ROW_NUMBER() OVER(ORDER BY {orderBy}) AS _RowNumber, * FROM ({sql}) AS table1
) AS table2
WHERE _RowNumber > {pageSize * (page - 1)} AND _RowNumber <= {pageSize * page}
ORDER BY _RowNumber", parameters).ToDictionary();
        rows.ForEach(u => u.Remove("_RowNumber"));
        return new SqlSugarPagedList<Dictionary<string, object>>
        {
            Page = page,
            PageSize = pageSize,
            Total = total,
            TotalPages = (total + pageSize - 1) / pageSize,
            Items = rows,
            HasPrevPage = page > 1,
            HasNextPage = page * pageSize < total,
        };
    }

    /// <summary>
    /// 查询条件：值不为空时为 "AND {condition} @{name}"，值加入参数
    /// </summary>
    protected static string Where(List<SugarParameter> parameters, string condition, string name, object value)
    {
        // A null value or a blank string adds neither text nor parameter, so callers can
        // concatenate fragments for every optional filter.
        if (value == null || value is string text && string.IsNullOrWhiteSpace(text)) return "";
        parameters.Add(new SugarParameter("@" + name, value));
        return $"AND {condition} @{name} ";
    }

    /// <summary>
    /// 模糊查询条件：值不为空时为 "AND {field} LIKE @{name}"，参数为 %值%
    /// </summary>
    protected static string Like(List<SugarParameter> parameters, string field, string name, string value) =>
        Where(parameters, field + " LIKE", name, string.IsNullOrWhiteSpace(value) ? null : $"%{value}%");

    /// <summary>
    /// 内码参数值：数字内码按数字传入
    /// </summary>
    protected static object IdValue(string id) => long.TryParse(id, out var value) ? value : id;

    /// <summary>
    /// 选中行的条件：(id = @IdN AND entryId = @EntryIdN) OR ...；entryIdField 为空时只按 id
    /// </summary>
    protected static string ComboIdsWhere(List<SugarParameter> parameters, List<ErpComboId> comboIds, string idField, string entryIdField = null)
    {
        if (comboIds.Count == 0) return "";
        var conditions = new List<string>();
        for (var i = 0; i < comboIds.Count; i++)
        {
            parameters.Add(new SugarParameter($"@Id{i}", IdValue(comboIds[i].Id)));
            if (entryIdField != null) parameters.Add(new SugarParameter($"@EntryId{i}", IdValue(comboIds[i].EntryId)));
            // Parameter names carry the index, so two selections yield (id = @Id0 AND entryId =
            // @EntryId0) OR (id = @Id1 AND entryId = @EntryId1).
            conditions.Add(entryIdField == null ? $"{idField} = @Id{i}" : $"({idField} = @Id{i} AND {entryIdField} = @EntryId{i})");
        }
        return $"AND ({string.Join(" OR ", conditions)}) ";
    }

    /// <summary>
    /// 填写每行的已制作数量(MadeQty)：该单据分录未作废条码的数量合计
    /// </summary>
    protected async Task FillMadeCountAsync(IEnumerable<Dictionary<string, object>> items, string sourceBillKey, Func<Dictionary<string, object>, string> getId, Func<Dictionary<string, object>, string> getEntryId)
    {
        var rows = items.ToList();
        var ids = rows.Select(getId).Distinct().ToList();
        // Sums Qty of this source bill key's barcodes whose Status is not 作废, grouped by bill id
        // and entry id, with a null entry id keyed as an empty string.
        var madeQtys = (await Rep.AsQueryable()
                .Where(u => u.SourceBillKey == sourceBillKey && ids.Contains(u.SourceBillId) && u.Status != BarcodeStatus.作废)
                .Select(u => new { u.SourceBillId, u.SourceBillEntryId, u.Qty })
                .ToListAsync())
            .GroupBy(u => (u.SourceBillId, u.SourceBillEntryId ?? ""))
            .ToDictionary(u => u.Key, u => u.Sum(v => v.Qty));
        foreach (var row in rows)
        {
            // A row with no matching barcodes gets 0. A null entry id matches the empty-string
            // key, so bills without entry ids still find their totals.
            row["MadeQty"] = madeQtys.GetValueOrDefault((getId(row), getEntryId(row) ?? ""));
        }
    }

    #region 条码模型(BarModelController)

    Task<SqlSugarPagedList<Dictionary<string, object>>> IBarModelService.BillPage(string modelKey, BarModelBillPageInput input)
        => PageAsync(IBarModelService.PageInput<T>(input));

    /// <summary>
    /// 条码模型的条码分页：本服务生成的条码(FuncKey 为服务类名)
    /// </summary>
    Task<SqlSugarPagedList<Dictionary<string, object>>> IBarModelService.BarcodePage(string modelKey, BarModelBarcodePageInput input)
        => ServiceProvider.GetRequiredService<BarModelService>().BarcodePage(GetType().Name, input);

    /// <summary>
    /// 按选中的单据行生成条码(未保存)：每行按 PerQty 拆分 TotalQty，未指定时为剩余可制作数量
    /// </summary>
    async Task<List<BarBarcode>> IBarModelService.NewBarcode(string modelKey, ErpNewBarcodeInput input)
    {
        if (input.ComboIds == null || input.ComboIds.Count == 0)
        {
            throw Oops.Bah(ErpErrorCode.ERP_1000, nameof(input.ComboIds));
        }
        // Selected rows come from PageAsync with ComboIds set, all in one page of up to 10000
        // rows.
        var rows = await PageAsync(new T { ComboIds = input.ComboIds, Page = 1, PageSize = 10000 });
        var barcodes = new List<BarBarcode>();
        foreach (var row in rows.Items)
        {
            var template = new BarBarcode();
            NewBarcodeMapping(row, template);
            // Without TotalQty, the row's remaining quantity is used: the mapped Qty minus
            // MadeQty, with a missing MadeQty counted as 0.
            var totalQty = input.TotalQty ?? template.Qty - Convert.ToDecimal(row.GetValueOrDefault("MadeQty") ?? 0m);
            var perQty = input.PerQty > 0 ? input.PerQty.Value : totalQty;
            // Each row is split into pieces of perQty with a smaller last piece. For example, 70
            // remaining at 25 each gives 25, 25 and 20. A total of 0 or less yields no barcodes.
            for (var rest = totalQty; rest > 0; rest -= perQty)
            {
                var barcode = template.Adapt<BarBarcode>();
                barcode.Qty = Math.Min(perQty, rest);
                barcodes.Add(barcode);
            }
        }
        return barcodes;
    }

    /// <summary>
    /// A null Barcodes string is treated as an empty JSON array.
    /// </summary>
    Task<long> IBarModelService.Build(string modelKey, BarModelBuildInput input)
        => BarcodeService.BuildAsync(new BarBarcodeBuildInput { Barcodes = JsonConvert.DeserializeObject<List<BarBarcode>>(input.Barcodes ?? "[]") });

    Task IBarModelService.UpdatePrintedQty(BarModelUpdatePrintedQtyInput input)
        => BarcodeService.UpdatePrintedQtyAsync(new UpdatePrintedQtyInput { BarcodeIds = input.BarcodeIds });

    Task IBarModelService.Disuse(BarModelDisuseInput input)
        => BarcodeService.DisuseAsync(new BarBarcodeDisuseInput { BarcodeIds = input.BarcodeIds });

    #endregion
}
