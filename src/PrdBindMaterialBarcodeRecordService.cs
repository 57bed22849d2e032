/*
 * Serves paged queries and lookups over bind records that link a finished barcode to a raw
 * material barcode, and makes the generic add, update and delete paths throw. Before each custom
 * page query is built, FillEmptySnapshotFields writes missing bill numbers, material data,
 * employee name and finish time into the stored rows, taking them from the joined report, Mi,
 * barcode, material and employee tables. After the page is read, FillSnapshotFieldsForResult fills
 * fields that are still blank in the returned dictionaries from the same sources, without saving
 * them. Two HTTP endpoints check for records by finished barcode and delete them.
 */
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 绑定材料条码记录表服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdBindMaterialBarcodeRecord", Order = 100)]
public class PrdBindMaterialBarcodeRecordService : LanvirexBaseService<PrdBindMaterialBarcodeRecord>, IDynamicApiController, ITransient
{
    public PrdBindMaterialBarcodeRecordService(IServiceProvider serviceProvider, SqlSugarRepository<PrdBindMaterialBarcodeRecord> rep)
    : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Text fields are searched with Like through a plain input. FinishTime and CreateTime use
    /// Between with a date-range control, so each of those two takes a start value and an end
    /// value.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string,QueryColumnInfo> columnInfos ){
        return
        [
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.OperReportBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.FinishedBarcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.RawMaterialBarcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.MiBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.EsBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.MaterialNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.MaterialName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.ReportEmpName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.FinishTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn{FieldName = nameof(PrdBindMaterialBarcodeRecord.CreateTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange},
        ];
    }

    /// <summary>
    /// Names the columns the custom query returns by default, in this order.
    /// FillSnapshotFieldsForResult matches rows by OperReportId and RawMaterialBarcodeId, so it can
    /// fill a row only when those entries are present in it.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string,QueryColumnInfo> columnInfos )
    {
        return
        [
        nameof(PrdBindMaterialBarcodeRecord.OperReportBillNo),
        nameof(PrdBindMaterialBarcodeRecord.MiBillNo),
        nameof(PrdBindMaterialBarcodeRecord.EsBillNo),
        nameof(PrdBindMaterialBarcodeRecord.MaterialNumber),
        nameof(PrdBindMaterialBarcodeRecord.MaterialName),
        nameof(PrdBindMaterialBarcodeRecord.FinishedBarcode),
        nameof(PrdBindMaterialBarcodeRecord.RawMaterialBarcode),
        nameof(PrdBindMaterialBarcodeRecord.BindQty),
        nameof(PrdBindMaterialBarcodeRecord.RowNo),
        nameof(PrdBindMaterialBarcodeRecord.ReportEmpName),
        nameof(PrdBindMaterialBarcodeRecord.FinishTime),
        nameof(PrdBindMaterialBarcodeRecord.CreateUserName),
        nameof(PrdBindMaterialBarcodeRecord.CreateTime)
        ];
    }

    /// <summary>
    /// 自定义分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>

    protected override void BeforeCustomQueryPageBuildQueryable(CustomPageInput input)
    {
        // The base setup runs first. The backfill then updates the table before the query is
        // built, so the page reads the repaired values. While any row still has an empty snapshot
        // field, each page request also performs a database write.
        base.BeforeCustomQueryPageBuildQueryable(input);
        FillEmptySnapshotFields();
    }

    /// <summary>
    /// （后处理）自定义自定义查询分页
    /// </summary>
    /// <param name="columnInfos"></param>
    /// <param name="input"></param>
    /// <param name="result"></param>
    protected override void AfterCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugarPagedList<Dictionary<string, object>> result)
    {
        base.AfterCustomQueryPage(columnInfos, input, result);
        // Runs after the base post-processing and changes only the returned dictionaries. Nothing
        // here is written back to the table.
        FillSnapshotFieldsForResult(result);
    }

    /// <summary>
    /// 查看页面不直接新增
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task<long> AddAsync(PrdBindMaterialBarcodeRecord input)
    {
        // NonAction keeps this from being exposed as an endpoint, and a direct call throws
        // NotSupportedException.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 查看页面不直接更新
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task UpdateAsync(PrdBindMaterialBarcodeRecord input)
    {
        // Same as AddAsync: not routed, and a direct call throws NotSupportedException.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 查看页面不直接删除
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        // Same as AddAsync: not routed, and a direct call throws NotSupportedException.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 回填历史记录快照字段
    /// </summary>
    private void FillEmptySnapshotFields()
    {
        var context = Rep.Context;
        // Selects only rows where at least one snapshot column is null or empty, or where
        // FinishTime is null. The left joins keep such rows even when the report, Mi, barcode,
        // material or employee is missing, and in that case the joined columns are null.
        var query = Rep.AsQueryable()
            .Where(r => string.IsNullOrEmpty(r.OperReportBillNo) || string.IsNullOrEmpty(r.MiBillNo) || string.IsNullOrEmpty(r.EsBillNo) || string.IsNullOrEmpty(r.OrderBillNo) ||
                        string.IsNullOrEmpty(r.MaterialNumber) || string.IsNullOrEmpty(r.MaterialName) ||
                        string.IsNullOrEmpty(r.ReportEmpName) || r.FinishTime == null)
            .LeftJoin<PrdOperReport>((r, report) => r.OperReportId == report.Id)
            .LeftJoin<PrdMi>((r, report, mi) => r.MiId == mi.Id)
            .LeftJoin<BdBarcode>((r, report, mi, rawBarcode) => r.RawMaterialBarcodeId == rawBarcode.Id)
            .LeftJoin<BdMaterial>((r, report, mi, rawBarcode, material) => rawBarcode.MaterialId == material.Id)
            .LeftJoin<BdEmployee>((r, report, mi, rawBarcode, material, employee) => report.ReportEmpId == employee.Id);

        // Wrapping the joined select in context.Queryable runs it as a subquery. Each column keeps
        // its stored value unless that value is empty, in which case it takes the joined one. For
        // example, a row with EsBillNo empty and MiBillNo set gets mi.EsBillNo and keeps its own
        // MiBillNo. A row whose joins find nothing gets null again, so it still matches the filter
        // and is selected and rewritten on later queries.
        var emptyList = context.Queryable(query
            .Select((r, report, mi, rawBarcode, material, employee) => new PrdBindMaterialBarcodeRecord
            {
                Id = r.Id,
                OperReportBillNo = string.IsNullOrEmpty(r.OperReportBillNo) ? report.BillNo : r.OperReportBillNo,
                MiBillNo = string.IsNullOrEmpty(r.MiBillNo) ? mi.BillNo : r.MiBillNo,
                EsBillNo = string.IsNullOrEmpty(r.EsBillNo) ? mi.EsBillNo : r.EsBillNo,
                OrderBillNo = string.IsNullOrEmpty(r.OrderBillNo) ? mi.OrderBillNo : r.OrderBillNo,
                MaterialNumber = string.IsNullOrEmpty(r.MaterialNumber) ? material.Number : r.MaterialNumber,
                MaterialName = string.IsNullOrEmpty(r.MaterialName) ? material.Name : r.MaterialName,
                ReportEmpName = string.IsNullOrEmpty(r.ReportEmpName) ? employee.Name : r.ReportEmpName,
                FinishTime = r.FinishTime ?? report.FinishTime
            }))
            .ToList();
        // When no row needs repair, no update statement is sent.
        if (emptyList.Count == 0)
            return;

        // Writes only these eight snapshot columns and matches each row by the Id copied in the
        // projection. Other columns, such as the barcodes and BindQty, keep their stored values.
        Rep.Context.Updateable(emptyList)
            .UpdateColumns(x => new
            {
                x.OperReportBillNo,
                x.MiBillNo,
                x.EsBillNo,
                x.OrderBillNo,
                x.MaterialNumber,
                x.MaterialName,
                x.ReportEmpName,
                x.FinishTime
            })
            .ExecuteCommand();
    }

    private void FillSnapshotFieldsForResult(SqlSugarPagedList<Dictionary<string, object>> result)
    {
        // An empty page needs no lookup.
        if (!result.Items.Any())
            return;

        // Keeps rows where any of the six text fields is missing, null or whitespace, or where
        // FinishTime is missing or null. Whitespace-only values count as empty here, although the
        // database backfill treats them as filled. OrderBillNo is not checked.
        var records = result.Items
            .Where(item => IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.OperReportBillNo)) ||
                IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.MiBillNo)) ||
                IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.EsBillNo)) ||
                IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.MaterialNumber)) ||
                IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.MaterialName)) ||
                IsNullOrWhiteSpace(item, nameof(PrdBindMaterialBarcodeRecord.ReportEmpName)) ||
                item.GetValueOrDefault(nameof(PrdBindMaterialBarcodeRecord.FinishTime)) == null)
            .ToList();

        if (records.Count == 0)
            return;

        // TryGetLong yields 0 for a missing or unparsable id, so those rows drop out here. They
        // are later skipped because no key built from id 0 can be in the map.
        var operReportIds = records
            .Select(item => TryGetLong(item, nameof(PrdBindMaterialBarcodeRecord.OperReportId)))
            .Where(id => id > 0)
            .Distinct()
            .ToList();
        if (operReportIds.Count == 0)
            return;

        // Starts from the page's reports and left joins back to every bind record of each report,
        // so one report yields one row per record. Each row carries that record's raw barcode and
        // the material reached through it, while the Mi and employee come from the report.
        var sourceList = Rep.Context.Queryable<PrdOperReport>()
            .LeftJoin<PrdMi>((report, mi) => report.MiId == mi.Id)
            .LeftJoin<PrdBindMaterialBarcodeRecord>((report, mi, record) => report.Id == record.OperReportId)
            .LeftJoin<BdBarcode>((report, mi, record, rawBarcode) => record.RawMaterialBarcodeId == rawBarcode.Id)
            .LeftJoin<BdMaterial>((report, mi, record, rawBarcode, material) => rawBarcode.MaterialId == material.Id)
            .LeftJoin<BdEmployee>((report, mi, record, rawBarcode, material, employee) => report.ReportEmpId == employee.Id)
            .Where((report, mi, record, rawBarcode, material, employee) => operReportIds.Contains(report.Id))
            .Select((report, mi, record, rawBarcode, material, employee) => new
                {
                    report.Id,
                    RawMaterialBarcodeId = record.RawMaterialBarcodeId,
                    OperReportBillNo = report.BillNo,
                    MiBillNo = mi.BillNo,
                    mi.EsBillNo,
                    MaterialNumber = material.Number,
                    MaterialName = material.Name,
                    ReportEmpName = employee.Name,
                    report.FinishTime
                })
            .ToList();
        // The key pairs the report id with the raw barcode id; for example, report 15 with raw
        // barcode 300 gives "15_300". Several records of one report can share a raw barcode and
        // produce duplicate pairs. GroupBy with First keeps one row per pair, which ToDictionary
        // needs because it would throw on a duplicate key.
        var snapshotMap = sourceList
            .GroupBy(x => new { x.Id, x.RawMaterialBarcodeId })
            .Select(x => x.First())
            .ToDictionary(x => $"{x.Id}_{x.RawMaterialBarcodeId}", x => x);

        foreach (var item in records)
        {
            // recordId holds the row's OperReportId. Together with the raw barcode id it forms the
            // same key as the map, and rows with no matching pair are left unchanged.
            var recordId = TryGetLong(item, nameof(PrdBindMaterialBarcodeRecord.OperReportId));
            var rawBarcodeId = TryGetLong(item, nameof(PrdBindMaterialBarcodeRecord.RawMaterialBarcodeId));
            if (!snapshotMap.TryGetValue($"{recordId}_{rawBarcodeId}", out var snapshot))
                continue;

            // Each call writes only when the row's value is missing or blank, so a value already
            // in the row is kept. A null source value is stored as an empty string.
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.OperReportBillNo), snapshot.OperReportBillNo);
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.MiBillNo), snapshot.MiBillNo);
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.EsBillNo), snapshot.EsBillNo);
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.MaterialNumber), snapshot.MaterialNumber);
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.MaterialName), snapshot.MaterialName);
            FillIfEmpty(item, nameof(PrdBindMaterialBarcodeRecord.ReportEmpName), snapshot.ReportEmpName);
            // FinishTime is copied unchanged, so it stays null when the report has none.
            if (item.GetValueOrDefault(nameof(PrdBindMaterialBarcodeRecord.FinishTime)) == null)
                item[nameof(PrdBindMaterialBarcodeRecord.FinishTime)] = snapshot.FinishTime;
        }
    }

    /// <summary>
    /// A missing key counts as blank, just like a value that is null, empty or whitespace after
    /// ToString.
    /// </summary>
    private static bool IsNullOrWhiteSpace(Dictionary<string, object> item, string fieldName)
    {
        return !item.TryGetValue(fieldName, out var value) || string.IsNullOrWhiteSpace(value?.ToString());
    }

    /// <summary>
    /// Returns 0 when the key is missing, the value is null, or its text is not a valid long.
    /// Callers treat 0 as no id.
    /// </summary>
    private static long TryGetLong(Dictionary<string, object> item, string fieldName)
    {
        return item.TryGetValue(fieldName, out var value) && long.TryParse(value?.ToString(), out var result) ? result : 0;
    }

    /// <summary>
    /// Adds the key when it is absent and overwrites it only when its text is blank, using the same
    /// blank test as IsNullOrWhiteSpace.
    /// </summary>
    private static void FillIfEmpty(Dictionary<string, object> item, string fieldName, object value)
    {
        if (!item.TryGetValue(fieldName, out var existing) || string.IsNullOrWhiteSpace(existing?.ToString()))
            item[fieldName] = value ?? string.Empty;
    }

    /// <summary>
    /// 查询是否存在绑定记录
    /// </summary>
    /// <param name="barcode">成品条码号</param>
    /// <returns>true-存在绑定记录，false-不存在</returns>
    [HttpGet("hasBindRecord")]
    public async Task<bool> HasBindRecord(string barcode)
    {
        // Uses an exact match on the finished barcode and returns true when at least one record
        // has it.
        return await Rep.AsQueryable()
            .Where(r => r.FinishedBarcode == barcode)
            .AnyAsync();
    }

    /// <summary>
    /// 删除绑定记录
    /// </summary>
    /// <param name="barcode">成品条码号</param>
    /// <returns></returns>
    [HttpPost("deleteBindRecord")]
    public async Task<int> DeleteBindRecord(string barcode)
    {
        // Deletes every record with this finished barcode and returns the affected count, which is
        // 0 when none match.
        return await Rep.AsDeleteable()
            .Where(r => r.FinishedBarcode == barcode)
            .ExecuteCommandAsync();
    }
}
