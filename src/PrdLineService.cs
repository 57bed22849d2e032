/*
 * Production line service built on the generic base data service. It adds default search columns
 * and list fields, a copy endpoint that prepares a new line from an existing one, and batch
 * emergency-stop and start-work endpoints. Both batch endpoints follow the same steps: clean the
 * id list, read a snapshot of the lines before updating, run one bulk update inside a unit of
 * work, then build one result per id from the snapshot. Any exception during the update marks
 * every id as failed with the exception message.
 */
using Lanvirex.Core.Extension;
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 产线服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdLine", Order = 100)]
public class PrdLineService(IServiceProvider serviceProvider, SqlSugarRepository<PrdLine> rep) : BaseBdService<PrdLine, LookupInput, LookupOutput>(serviceProvider, rep)
{
    /// <summary>
    /// Number and name are matched with Like through text inputs, and the emergency-stop flag is
    /// matched exactly through a select control.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new LiteSearchColumn
            {
                FieldName = nameof(PrdLine.Number),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(PrdLine.Name),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = nameof(PrdLine.IsEmergencyStop),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            }
        ];
    }

    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var defaults = new List<string>
        {
            nameof(PrdLine.Number),
            nameof(PrdLine.Name),
            nameof(PrdLine.Description),
            nameof(PrdLine.IsForbid),
            nameof(PrdLine.Capacity),
            nameof(PrdLine.ShiftDuration),
            nameof(PrdLine.SwitchLineQty),
            nameof(PrdLine.IsEmergencyStop),
            nameof(PrdLine.EmergencyStopTime),
            nameof(PrdLine.EmergencyStopUserName),
            nameof(PrdLine.StartTime),
            nameof(PrdLine.StartUserName)
        };

        // Only fields that have column metadata are kept, in the listed order, so a field with no
        // entry in columnInfos is left out of the defaults instead of causing an error.
        return defaults.Where(columnInfos.ContainsKey).ToList();
    }

    [HttpGet("copyForEdit")]
    public async Task<PrdLine> CopyForEdit([FromQuery] IdInput input)
    {
        var result = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        // The id, number and audit fields are cleared and the line is re-enabled, so the returned
        // entity and its included navigation collections serve as a template for a new line.
        result.Id = 0;
        result.Number = null;
        result.CreateTime = DateTime.Now;
        result.CreateUserId = null;
        result.CreateUserName = null;
        result.UpdateTime = null;
        result.UpdateUserId = null;
        result.UpdateUserName = null;
        result.IsForbid = false;

        return result;
    }

    /// <summary>
    /// 根据产线 ID 列表，进行产线急停操作
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("emergencyStop")]
    public Task<List<ExecResult>> EmergencyStop(EntryIdsInput input)
    {
        // Non-positive ids and duplicates are dropped, and a null list becomes empty; for example
        // [3, 3, 0, -1, 5] becomes [3, 5].
        var entryIds = input.EntryIds?.Where(u => u > 0).Distinct().ToList() ?? [];
        if (entryIds.Count == 0)
        {
            return Task.FromResult(new List<ExecResult>());
        }

        // The snapshot is read before the update, so the messages below report each line's state
        // as it was before this call.
        var prdLines = Rep.Context.Queryable<PrdLine>()
                          .Where(u => entryIds.Contains(u.Id))
                          .Select(u => new { u.Id, u.Number, u.Name, u.IsEmergencyStop })
                          .ToList()
                          .ToDictionary(u => u.Id, u => u);
        var now = DateTime.Now;
        var result = new List<ExecResult>();

        try
        {
            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // Every requested id is updated, including lines that are already stopped, whose stop
            // time and user are overwritten; ids with no row match nothing.
            Rep.Change<PrdLine>().AsUpdateable()
               .SetColumns(u => new PrdLine
               {
                   IsEmergencyStop = true,
                   EmergencyStopTime = now,
                   EmergencyStopUserId = CurUserId,
                   EmergencyStopUserName = CurUserName
               })
               .Where(u => entryIds.Contains(u.Id))
               .ExecuteCommand();
            // Commit runs only after the update succeeds; an exception skips it and goes to the
            // catch block.
            unitOfWork.Commit();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, ex.Message);

            foreach (var entryId in entryIds)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = entryId,
                    Message = ex.Message
                });
            }

            return Task.FromResult(result);
        }

        foreach (var entryId in entryIds)
        {
            // Ids that were missing from the snapshot are reported as failed.
            if (!prdLines.TryGetValue(entryId, out var prdLine))
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = entryId,
                    Message = L.Text["Id: {0} 数据不存在", entryId]
                });
                continue;
            }

            var message = prdLine.IsEmergencyStop
                ? L.Text["产线：{0} 已急停", prdLine.Number]
                : L.Text["产线：{0} 急停成功", prdLine.Number];

            result.Add(new ExecResult
            {
                IsSuccess = true,
                Id = entryId,
                Message = message
            });
        }

        // The work runs synchronously, and the list is wrapped in a completed task.
        return Task.FromResult(result);
    }

    /// <summary>
    /// 根据产线 ID 列表，进行产线开工操作
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("startWork")]
    public Task<List<ExecResult>> StartWork(EntryIdsInput input)
    {
        var entryIds = input.EntryIds?.Where(u => u > 0).Distinct().ToList() ?? [];
        if (entryIds.Count == 0)
        {
            return Task.FromResult(new List<ExecResult>());
        }

        var prdLines = Rep.Context.Queryable<PrdLine>()
                          .Where(u => entryIds.Contains(u.Id))
                          .Select(u => new { u.Id, u.Number, u.Name, u.IsEmergencyStop })
                          .ToList();
        var prdLineDict = prdLines.ToDictionary(u => u.Id, u => u);
        // Only lines that are currently emergency-stopped are restarted. Lines that are not
        // stopped are left unchanged, so their start time and user are not touched.
        var startableEntryIds = prdLines.Where(u => u.IsEmergencyStop).Select(u => u.Id).ToList();
        var now = DateTime.Now;
        var result = new List<ExecResult>();

        try
        {
            // When none of the lines is stopped, the update and the unit of work are skipped
            // completely.
            if (startableEntryIds.Count > 0)
            {
                using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
                Rep.Change<PrdLine>().AsUpdateable()
                   .SetColumns(u => new PrdLine
                   {
                       IsEmergencyStop = false,
                       StartTime = now,
                       StartUserId = CurUserId,
                       StartUserName = CurUserName
                   })
                   .Where(u => startableEntryIds.Contains(u.Id))
                   .ExecuteCommand();
                unitOfWork.Commit();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, ex.Message);

            foreach (var entryId in entryIds)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = entryId,
                    Message = ex.Message
                });
            }

            return Task.FromResult(result);
        }

        foreach (var entryId in entryIds)
        {
            if (!prdLineDict.TryGetValue(entryId, out var prdLine))
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = entryId,
                    Message = L.Text["Id: {0} 数据不存在", entryId]
                });
                continue;
            }

            // A line that was not stopped is still reported as successful, with a "未处于急停" message,
            // even though nothing was written for it.
            var message = prdLine.IsEmergencyStop
                ? L.Text["产线：{0} 开工成功", prdLine.Number]
                : L.Text["产线：{0} 未处于急停", prdLine.Number];

            result.Add(new ExecResult
            {
                IsSuccess = true,
                Id = entryId,
                Message = message
            });
        }

        return Task.FromResult(result);
    }
}
