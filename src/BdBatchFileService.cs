/*
 * Maintains batch records keyed by batch number plus material, and the trace entries that record
 * each bill line touching a batch. The CRUD hooks reject a second record with the same pair, and
 * deletion through the API is refused. BatchTrace checks the incoming trace lines against their
 * materials. Inside one transaction it then creates missing records, reconciles dates, updates the
 * supplier, customer, in-stock date and status, and appends a numbered entry per line.
 * RollBatchTrace removes one bill's entries and resets each affected record's status from its
 * latest remaining entry.
 */
using Kingdee.CDP.WebApi.SDK;
using Mapster;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 批号档案
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdBatchFile", Order = 100)]
public class BdBatchFileService : LanvirexBaseService<BdBatchFile>, IDynamicApiController, ITransient, IPrivateDependency
{
    public BdBatchFileService(IServiceProvider serviceProvider,
        SqlSugarRepository<BdBatchFile> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// The material columns are given as plain strings rather than nameof, so the compiler does not
    /// check them against BdBatchFile when names change.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<LiteSearchColumn>(8)
        {
            new() { FieldName = nameof(BdBatchFile.BatchNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = "MaterialNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = "MaterialName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(BdBatchFile.BatchStatus), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new() { FieldName = nameof(BdBatchFile.ProduceDate), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(BdBatchFile.ExpiryDate), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(BdBatchFile.CreateTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(BdBatchFile.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input }
        };
    }


    /// <summary>
    /// Supplier columns are also plain strings, while the other nine names are tied to BdBatchFile
    /// properties through nameof.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<string>(11)
        {
            nameof(BdBatchFile.BatchNo),
            "MaterialNumber",
            "MaterialName",
            nameof(BdBatchFile.ProduceDate),
            nameof(BdBatchFile.ExpiryDate),
            "SupplierNumber",
            "SupplierName",
            nameof(BdBatchFile.BatchStatus),
            nameof(BdBatchFile.Memo),

            nameof(BdBatchFile.CreateTime),
            nameof(BdBatchFile.CreateUserName)
        };
    }

    protected override void OnBeforeAdd(BdBatchFile entity)
    {
        // The base hook runs first and the duplicate check second, so a duplicate makes the add
        // fail after the base logic has already run on the entity.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(BdBatchFile entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private void BeforeSaveHandle(BdBatchFile entity)
    {
        // Excluding the entity's own Id lets an update keep its batch and material unchanged. For
        // example, updating record 5 with batch A and material 7 conflicts only if a row with
        // another Id also holds A and 7.
        var entityInDb = Rep.GetFirst(u => u.BatchNo == entity.BatchNo && u.MaterialId == entity.MaterialId && u.Id != entity.Id);
        if (entityInDb != null)
        {
            throw Oops.Bah(ErrorCodes.BdErrorCode.BdBatchFile1001);
        }
    }


    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        // Batch records cannot be deleted through this service; every call throws.
        throw new NotSupportedException();
    }

    protected override IImportModel GetImportModel()
    {
        return new BdBatchFileImportModel();
    }

    /// <summary>
    /// 根据批号获取批号档案
    /// </summary>
    /// <param name="batchNo">批号</param>
    /// <param name="materialId">物料Id</param>
    /// <returns></returns>
    [HttpGet("getBatchFile")]
    public Task<BdBatchFile> GetBatchFile(string batchNo, long materialId)
    {
        // Looks up the batch and material pair that BeforeSaveHandle keeps unique, so at most one
        // record should match.
        return Rep.GetFirstAsync(u => u.BatchNo == batchNo && u.MaterialId == materialId);
    }


    /// <summary>
    /// 批号跟踪
    /// </summary>
    /// <param name="batchTraceInfos"></param>
    [NonAction]
    public void BatchTrace(List<BatchTraceInfo> batchTraceInfos)
    {
        // All referenced materials are loaded in one query instead of one per trace line.
        var materialIds = batchTraceInfos.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().GetList(u => materialIds.Contains(u.Id));
        var filterBatchTraceInfos = new List<BatchTraceInfo>();
        var argErrors = new List<string>();
        foreach (var batchTraceInfo in batchTraceInfos)
        {
            var material = materials.FirstOrDefault(u => u.Id == batchTraceInfo.MaterialId);
            if (material == null)
            {
                argErrors.Add(L.Text["物料Id：{0} 不存在", batchTraceInfo.MaterialId]);
                continue;
            }
            // Lines for materials without batch management are dropped silently and never reach
            // the write phase.
            if (!material.IsBatchManage)
            {
                continue;
            }
            // Errors here do not skip the line. Every line is still checked, so the thrown message
            // lists all problems at once.
            if (material.IsBatchManage && string.IsNullOrEmpty(batchTraceInfo.BatchNo))
            {
                argErrors.Add(L.Text["物料：{0} 批号不能为空", material.Number]);
            }
            // 生产日期和过期日期必须同时有值或者同时为空
            if ((batchTraceInfo.ProduceDate != null && batchTraceInfo.ExpiryDate == null)
                || (batchTraceInfo.ProduceDate == null && batchTraceInfo.ExpiryDate != null))
            {
                argErrors.Add(L.Text["物料：{0} 生产日期和有效期至需要同时有值或者同时为空", material.Number]);
            }
            filterBatchTraceInfos.Add(batchTraceInfo);
        }
        // Any collected error aborts the method before anything is written, with the messages
        // joined by commas.
        if (argErrors.Count > 0)
        {
            throw new ArgumentException(string.Join(", ", argErrors));
        }
        // An empty input, or input with only non-batch-managed materials, ends here with no
        // database work.
        if (filterBatchTraceInfos.Count == 0)
        {
            return;
        }

        // All inserts and updates below share this context and are committed only at the end. An
        // exception in the loop therefore returns before Commit is reached.
        using var trans = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // Existing records are loaded with their navigation collections, so the Seq of new entries
        // continues from the entries already stored.
        var batchFiles = Rep.AsQueryable().IncludeNavCol().Where(u => filterBatchTraceInfos.Any(p => p.BatchNo == u.BatchNo && p.MaterialId == u.MaterialId)).ToList();

        var now = DateTime.Now;
        // Grouping by batch and material handles each record once, even when several lines refer
        // to the same batch.
        foreach (var group in filterBatchTraceInfos.GroupBy(u => new { u.BatchNo, u.MaterialId }))
        {
            var batchFileInDb = batchFiles.FirstOrDefault(u => u.BatchNo == group.Key.BatchNo && u.MaterialId == group.Key.MaterialId);
            if (batchFileInDb == null)
            {
                // A new record takes its dates and status from the group's first line. Its Id is
                // generated up front so the entries below can point to it, and its empty
                // TraceEntries list makes numbering start at 1.
                batchFileInDb = new BdBatchFile
                {
                    Id = YitIdHelper.NextId(),
                    BatchNo = group.Key.BatchNo,
                    MaterialId = group.Key.MaterialId,
                    ProduceDate = group.First().ProduceDate,
                    ExpiryDate = group.First().ExpiryDate,
                    SupplierId = null,
                    CustomerId = null,
                    Memo = null,
                    BatchStatus = group.First().BatchStatus,
                    InStockDate = null,
                    TraceEntries = new List<BdBatchFileTraceEntry>()
                };
                Rep.Insert(batchFileInDb);
            }
            foreach (var traceInfo in group)
            {
                // The first line with a produce date fills both dates on a record that has none. A
                // later line whose produce or expiry date differs from the stored pair throws
                // BdBatchFile1002. A line with no produce date leaves the dates alone, since
                // validation forced its expiry date to be empty too.
                if (traceInfo.ProduceDate != null)
                {
                    // 如果生产日期和过期日期为空，则赋值
                    if (batchFileInDb.ProduceDate == null)
                    {
                        batchFileInDb.ProduceDate = traceInfo.ProduceDate;
                        batchFileInDb.ExpiryDate = traceInfo.ExpiryDate;
                    }
                    else if (batchFileInDb.ProduceDate != traceInfo.ProduceDate
                        || batchFileInDb.ExpiryDate != traceInfo.ExpiryDate)
                    {
                        throw Oops.Bah(ErrorCodes.BdErrorCode.BdBatchFile1002);
                    }
                }

                // Non-null supplier and customer ids overwrite earlier ones, so the last such line
                // in the group wins.
                if (traceInfo.SupplierId != null)
                {
                    //更新批号档案的供应商
                    batchFileInDb.SupplierId = traceInfo.SupplierId;
                }
                if (traceInfo.CustomerId != null)
                {
                    //更新批号档案的客户
                    batchFileInDb.CustomerId = traceInfo.CustomerId;
                }
                // Only the bill key StkInStock sets the in-stock date, and a null BillDate on such
                // a line clears it.
                if (traceInfo.BillKey == "StkInStock")
                {
                    //如果是采购入库，更新批号档案的入库日期为单据日期
                    batchFileInDb.InStockDate = traceInfo.BillDate;
                }

                // Status is overwritten for every line, so the group's last line decides the
                // record's final status.
                batchFileInDb.BatchStatus = traceInfo.BatchStatus;

                // Seq is the current entry count plus one. With three stored entries, two new
                // lines get 4 and 5, because Add below raises the count before the next line.
                // Every entry from one call shares the same EntryCreateTime.
                var entry = new BdBatchFileTraceEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Id = batchFileInDb.Id,
                    Seq = batchFileInDb.TraceEntries.Count + 1,
                    BatchStatus = traceInfo.BatchStatus,
                    Qty = traceInfo.Qty,
                    UnitId = traceInfo.UnitId,
                    SupplierId = traceInfo.SupplierId,
                    CustomerId = traceInfo.CustomerId,
                    BillKey = traceInfo.BillKey,
                    BillNo = traceInfo.BillNo,
                    BillDate = traceInfo.BillDate,
                    BillType = traceInfo.BillType,
                    BillEntrySeq = traceInfo.BillEntrySeq,
                    BillId = traceInfo.BillId,
                    BillEntryId = traceInfo.BillEntryId,
                    OrderBillNo = traceInfo.OrderBillNo,
                    EntryCreateTime = now
                };
                batchFileInDb.TraceEntries.Add(entry);
                Rep.Change<BdBatchFileTraceEntry>().Insert(entry);
                // The record is saved again after every line, not once per group.
                Rep.Update(batchFileInDb);
            }
        }
        trans.Commit();
    }

    /// <summary>  
    /// 回滚批号跟踪  
    /// </summary>  
    /// <param name="billKey"></param>  
    /// <param name="billId"></param>  
    [NonAction]
    public void RollBatchTrace(string billKey, long billId)
    {
        // Finds every record that has at least one entry from this bill, loading all of its
        // entries.
        var batchFiles = Rep.AsQueryable().Includes(u => u.TraceEntries).Where(u => u.TraceEntries.Any(p => p.BillKey == billKey && p.BillId == billId)).ToList();
        foreach (var batchFile in batchFiles)
        {
            // 删除当前单据的跟踪记录  
            var entries = batchFile.TraceEntries.RemoveAllWhere(u => u.BillKey == billKey && u.BillId == billId).ToList();
            // The entries removed from the in-memory list supply the ids deleted in the database.
            Rep.Change<BdBatchFileTraceEntry>().DeleteByIds(entries.Select(u => (object)u.EntryId).ToArray());

            // 根据当前批号跟踪记录的最后一条记录批号状态同步批号档案的状态  
            var lastEntry = batchFile.TraceEntries.OrderBy(u => u.EntryCreateTime).LastOrDefault();
            // When no entries remain, the record is kept and its status is left unchanged.
            if (lastEntry != null)
            {
                batchFile.BatchStatus = lastEntry.BatchStatus;
                Rep.Update(batchFile);
            }
        }
    }
}

/// <summary>
/// Import model that treats batch number plus material number as the grouping key for imported
/// rows.
/// </summary>
public class BdBatchFileImportModel : StkDefaultImportModel
{
    protected override void BeforeBuildType(EntityInfo entityInfo, List<ImportField> importFields)
    {
        base.BeforeBuildType(entityInfo, importFields);
        //批号+物料，设置组字段
        importFields.First(u => u.FieldName == nameof(BdBatchFile.BatchNo)).GroupFieldLevel = 1;
        importFields.First(u => u.FieldName == "MaterialNumber").GroupFieldLevel = 1;
    }
}

/// <summary>
/// One bill line fed to BatchTrace. Its bill fields are copied into a trace entry, and ProduceDate
/// and ExpiryDate must be both set or both empty.
/// </summary>
public class BatchTraceInfo
{
    /// <summary>  
    /// 批号  
    /// </summary>  
    public string BatchNo { get; set; }

    /// <summary>  
    /// 物料Id  
    /// </summary>  
    public long MaterialId { get; set; }

    /// <summary>  
    /// 生产日期  
    /// </summary>  
    public DateTime? ProduceDate { get; set; }

    /// <summary>  
    /// 有效期至  
    /// </summary>  
    public DateTime? ExpiryDate { get; set; }

    /// <summary>  
    /// 批号状态  
    /// </summary>  
    public BdBatchStatus BatchStatus { get; set; }

    /// <summary>  
    /// 数量  
    /// </summary>  
    public decimal Qty { get; set; }

    /// <summary>  
    /// 单位Id  
    /// </summary>  
    public long UnitId { get; set; }

    /// <summary>  
    /// 供应商Id  
    /// </summary>  
    public long? SupplierId { get; set; }

    /// <summary>  
    /// 客户Id  
    /// </summary>  
    public long? CustomerId { get; set; }

    /// <summary>  
    /// 单据Key  
    /// </summary>  
    public string BillKey { get; set; }

    /// <summary>  
    /// 单据编号  
    /// </summary>  
    public string BillNo { get; set; }

    /// <summary>  
    /// 单据日期  
    /// </summary>  
    public DateTime? BillDate { get; set; }

    /// <summary>  
    /// 单据类型  
    /// </summary>  
    public string BillType { get; set; }

    /// <summary>  
    /// 单据分录序号  
    /// </summary>  
    public int? BillEntrySeq { get; set; }

    /// <summary>  
    /// 单据Id  
    /// </summary>  
    public long? BillId { get; set; }

    /// <summary>  
    /// 单据分录ID  
    /// </summary>  
    public long? BillEntryId { get; set; }

    /// <summary>  
    /// 来源单据编号  
    /// </summary>  
    public string OrderBillNo { get; set; }
}
