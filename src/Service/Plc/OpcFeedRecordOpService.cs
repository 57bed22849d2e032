/*
 * Tracks material-feed records from OPC UA signals and exposes paged queries over them.
 * Subscription loads each enabled process config, collects its start and end feed node ids, and
 * hands them to the OPC client together with UpdateLog and the config models. Each UpdateLog call
 * runs under one static lock. It maps the node to its model, reads four related nodes, and finds
 * the open automatic record for that config or inserts a new one. It then applies the start or end
 * status and the batch number, and saves a status change log even if that update step throws.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Dto;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Plc;
[ApiDescriptionSettings("OpcUa服务", Name = "OpcFeedRecordOp", Order = 100)]
public class OpcFeedRecordOpService : IDynamicApiController, ISingleton, IPrivateDependency
{
    private readonly OPCUAClient _opcClient;
    /// <summary>
    /// Static, so every UpdateLog call is serialized: two signals for the same config cannot both
    /// miss the open record and each insert one.
    /// </summary>
    private static readonly object _updateLock=new object();
    // 依赖注入
    private SqlSugarRepository<OpcProcessConfig> Rep { get; set; }
    private ILogger Logger => App.GetService<ILogger<OpcFeedRecordOpService>>();
    private SysCodeRuleService CodeRuleService => App.GetService<SysCodeRuleService>();
    
    public OpcFeedRecordOpService(IServiceProvider serviceProvider, OPCUAClient opcClient)
    {
        _opcClient = opcClient;
        // Rep is the base repository; every other table in this class is reached through
        // Rep.Change<T>().
        Rep = App.GetService<SqlSugarRepository<OpcProcessConfig>>();
    }

    public async Task Subscription()
    {
        // StartFeedPoint, EndFeedPoint and the tank points are dereferenced below without null
        // checks, so the navigations must be loaded here.
        var list = await Rep.AsQueryable().IncludeNavCol().Where(r => r.IsForbid == false).ToListAsync();
        List<string> nodeIds=new List<string>();
        List<OpcPointProcessConfigModel> models = [];
        foreach(var item in list)
        {
            // Each config contributes two node ids, and duplicates across configs are not removed.
            nodeIds.Add(item.StartFeedPoint.Number);
            nodeIds.Add(item.EndFeedPoint.Number);
            models.Add(new OpcPointProcessConfigModel()
            {
                StartNumber=item.StartFeedPoint.Number,
                EndNumber=item.EndFeedPoint.Number,
                CurrentConfig=item,
                SourceSetting=item.SourceTankPoint,
                TargetSetting= item.TargetTankPoint
            });
        }
        // The models list is passed back into UpdateLog so it can map a node id to its config.
        await _opcClient.CreateSubscriptionAsync(
            nodeIds,
            UpdateLog,
            models,
            1000
        );
    }

    private void UpdateLog(string nodeId, object value,List<OpcPointProcessConfigModel> models)
    {
        lock (_updateLock)
        {
            // When several configs share a node id, only the first match is handled.
            var model=models.FirstOrDefault(r=>r.StartNumber == nodeId|| r.EndNumber == nodeId);
            if (model == null)
            {
                Logger.LogError($"没有找到节点[{nodeId}]相关的Model");
                return;
            }

            // Node values are read before the record lookup so a new record can be filled from
            // them and the log can hold a snapshot.
            var nodes =ReadOpcNodes(model);
            var record=GetOrCreateRecord(model,nodes);//获取生成OpcRecord实体
            // Convert.ToBoolean turns null into false; a value it cannot convert throws here,
            // outside the try, so no log is written.
            var isTrue = Convert.ToBoolean(value);
            var log = CreateStatusChangeLog(model, nodeId, isTrue, nodes,record.Id);
            try
            {
                UpdateFeedStatus(model,nodeId,isTrue,nodes,record);
                GenerateBatchNo(model, nodeId, isTrue, record);//非人工下料操作批号 
                Rep.Change<OpcFeedRecord>().Update(record);
            }
            catch (Exception error)
            {
                // The error is kept in the log instead of rethrown, and the record update at the
                // end of the try is skipped.
                log.Error=error.Message + "\r\n" + error.StackTrace;
            }
            finally
            {
                SaveChangeLog(log);
            }
        }
    }
    private Dictionary<string, object> ReadOpcNodes(OpcPointProcessConfigModel model)
    {
        //读取点位
        var listSort= new List<string>
        {
            model.CurrentConfig.SourceTankPoint.Number,
            model.CurrentConfig.TargetTankPoint.Number,
            model.CurrentConfig.RealTimeFeedAmountPoint.Number,
            model.CurrentConfig.TargetTankLiquorPoint.Number
        };
        // Blocks on the async read because await is not allowed inside the lock held by UpdateLog.
        return _opcClient.ReadMultipleNodesAsync(listSort).GetAwaiter().GetResult();
    }
    private OpcFeedRecord GetOrCreateRecord(OpcPointProcessConfigModel model,Dictionary<string,object> nodes)
    {
        // Takes the newest unfinished automatic record for this config. Manual records are never
        // reused, and a null result means none is open.
        var record = Rep.Change<OpcFeedRecord>()
                        .AsQueryable()
                        .OrderBy(r=>r.CreateTime, OrderByType.Desc)
                        .First(r => r.IsFinished == false && r.CurrentTankPointId == model.CurrentConfig.Id && r.IsManual == false);
        if (record != null)
        {
            return record;
        }
        record = new OpcFeedRecord()
        {
            Id = YitIdHelper.NextId(),
            CurrentTankPointId = model.CurrentConfig.Id, //罐号点位
            //记录生成后,读取当前传入的点位状态
            SourceTankPoint = GetNodeValue(nodes, model.CurrentConfig.SourceTankPoint.Number),
            TargetTankPoint = GetNodeValue(nodes, model.CurrentConfig.TargetTankPoint.Number),
            TargetTankLiquor = GetNodeValue(nodes, model.CurrentConfig.TargetTankLiquorPoint.Number),
        };
        // Inserted at once so its Id exists for the change log and later callbacks find it as the
        // open record.
        Rep.Change<OpcFeedRecord>()
                        .Insert(record);
        return record;
    }
    private static string GetNodeValue(Dictionary<string, object> nodes, string key)
    {
        // A missing key or a null value both give an empty string.
        return nodes.TryGetValue(key, out var obj) ? obj?.ToString()??"" : "";
    }
    private static decimal GetNodeDecimalValue(Dictionary<string, object> nodes, string key)
    {
        // 尝试从字典中获取值，如果存在且不为 null，则尝试转换为 decimal，否则返回 default 值为 0
        return nodes.TryGetValue(key, out var obj) && obj is not null ? Convert.ToDecimal(obj) : decimal.Zero;
    }
    private static OpcFeedRecordStatusChangeLog CreateStatusChangeLog(OpcPointProcessConfigModel model, string nodeId, bool isTrue, Dictionary<string, object> nodes,long recordId)
    {
       
        // A signal that is not the start node is treated as the end node. RelJson keeps the node
        // values read for this call.
        return new OpcFeedRecordStatusChangeLog
        {
            ChangeType = model.StartNumber == nodeId ? FeedRecordStatusChangeType.FeedStart : FeedRecordStatusChangeType.FeedEnd,
            OldValue = false,
            NewValue = isTrue,
            RelJson = Newtonsoft.Json.JsonConvert.SerializeObject(nodes),
            RecordId=recordId
        };

    }
    private static void UpdateFeedStatus(OpcPointProcessConfigModel model, string nodeId, bool isTrue, Dictionary<string, object> nodes, OpcFeedRecord record)
    {
        // False signals leave the record unchanged.
        if (!isTrue)
        {
            return;
        }
        if (model.StartNumber == nodeId)
        {
            // Repeated true start signals keep the first start time and amount.
            if (record.FeedStartStatus)
            {
                return;
            }
            //下料开始
            record.FeedStartTime = DateTime.Now;
            record.FeedStartStatus = true;
            record.StartFeedAmount = GetNodeDecimalValue(nodes, model.CurrentConfig.RealTimeFeedAmountPoint.Number);
        }
        else
        {
            // Set before the duplicate check, so any true end signal closes the record; the next
            // signal for this config then creates a new one.
            record.IsFinished = true;
            if (record.FeedEndStatus)
            {
                return;
            }
            //下料结束
            record.FeedEndTime = DateTime.Now;
            record.FeedEndStatus = true;
            record.EndFeedAmount = GetNodeDecimalValue(nodes, model.CurrentConfig.RealTimeFeedAmountPoint.Number);
        }
    }

    private void GenerateBatchNo(OpcPointProcessConfigModel model, string nodeId, bool isTrue,OpcFeedRecord record)
    {
        // A record gets its batch number at most once.
        if (!string.IsNullOrEmpty(record.BatchNo))
        {
            return;
        }
        // For example this yields "OpcFeedRecord_BatchNo".
        var ruleNumber = $"{nameof(OpcFeedRecord)}_{nameof(OpcFeedRecord.BatchNo)}";
        var ruleEntity= Rep.Change<SysCodeRule>().GetFirst(r=>r.IsForbid == false && r.EntityName == nameof(OpcFeedRecord) && r.Number == ruleNumber);
        if (ruleEntity is null)
        {
            // Checked before the signal value, so a missing rule fails every callback, false ones
            // included, and the record is not updated.
            throw Oops.Bah($"没有规则[{ruleNumber}]");
        }

        switch (model.CurrentConfig.BatchOperationType)
        {
            case BatchOperationType.Start:
                if (model.StartNumber == nodeId & isTrue)
                {
                    record.BatchNo =CodeRuleService. GenerateNoAsync(ruleEntity, record).GetAwaiter().GetResult();
                }
                break;
            case BatchOperationType.End:
                if (model.EndNumber == nodeId & isTrue)
                {
                    record.BatchNo = CodeRuleService.GenerateNoAsync(ruleEntity, record).GetAwaiter().GetResult();
                }
                break;
            // Any true signal reuses the batch numbers of other automatic records whose
            // TargetTankPoint equals this config's Number. Records holding "A,B" and "B" give
            // "A,B". If none exist, a new number is generated.
            case BatchOperationType.Cycle:
                if (isTrue)
                {
                    var runJoinRecords = Rep.Change<OpcFeedRecord>()
                         .AsQueryable()
                         .Where(r => r.TargetTankPoint == model.CurrentConfig.Number && r.IsManual == false && r.Id != record.Id && !string.IsNullOrEmpty(r.BatchNo))
                         .ToList().SelectMany(r => r.BatchNo.Split(',', StringSplitOptions.RemoveEmptyEntries)).Distinct().ToList();
                    if (runJoinRecords.Count <= 0)
                    {
                        record.BatchNo = CodeRuleService.GenerateNoAsync(ruleEntity, record).GetAwaiter().GetResult();
                    }
                    else
                    {
                        record.BatchNo = string.Join(",", runJoinRecords);
                    }
                }
                break;
        }
    }

    private void SaveChangeLog(OpcFeedRecordStatusChangeLog log)
    {
        try
        {
            // Insert failures are only logged, so UpdateLog finishes normally and releases its
            // lock.
            Rep.Change<OpcFeedRecordStatusChangeLog>().Insert(log);
        }
        catch(Exception error) 
        {
            Logger.LogError(error.Message,error);
        }
    }
    /// <summary>
    /// 分页查询OpcFeedRecord
    /// </summary>
    /// <param name="input"></param>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<OpcFeedRecord>> PageAsync(OpcFeedRecordPageInput input)
    {
        // The joined config supplies Number and Name for substring filters. The time bounds are
        // inclusive, and results are ordered newest first.
        return await Rep.Change<OpcFeedRecord>()
            .AsQueryable().IncludeNavCol()
            .LeftJoin<OpcProcessConfig>((t1, t2) => t1.CurrentTankPointId == t2.Id)
            .WhereIF(input.CreateTimeBegin.HasValue, (t1, t2) => t1.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, (t1, t2) => t1.CreateTime <= input.CreateTimeEnd)
            .WhereIF(!string.IsNullOrEmpty(input.Number),(t1,t2) => t2.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), (t1, t2) => t2.Name.Contains(input.Name))
            .WhereIF(input.IsFinished.HasValue, (t1, t2) => t1.IsFinished == input.IsFinished)
            .WhereIF(input.IsManual.HasValue, (t1, t2) => t1.IsManual == input.IsManual)
            .OrderBy((t1, t2) => t1.CreateTime, OrderByType.Desc)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取OpcFeedRecord日志
    /// </summary>
    /// <param name="input"></param>
    [HttpPost("pageLog")]
    public async Task<SqlSugarPagedList<OpcFeedRecordStatusChangeLog>> PageLogAsync(OpcFeedRecordPageLogInput input)
    {
        // Returns the change logs of one record, newest first.
        return await Rep.Change<OpcFeedRecordStatusChangeLog>()
            .AsQueryable()
            .Where(r=>r.RecordId==input.RecordId)
            .OrderBy(t=>t.CreateTime, OrderByType.Desc)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    [HttpGet("TestId")]
    public int TestId()
    {
        return _opcClient.SetTestId();
    }
}
