/*
 * Holds the request shapes for starting work, finishing work and looking up cutters, and the
 * report service that handles them. Start-work requests go to a process handler resolved by
 * dispatch id. Finish-work and cutter requests first load the process entry by EntryId, then
 * resolve the handler from that entry's Id and EntryId. The audit and un-audit hooks share
 * PostQty, which adds or subtracts the report's quantities on the entry and then refreshes either
 * the dispatch status or the order status.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NewLife;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.Json;
using Yitter.IdGenerator;
using static System.Collections.Specialized.BitVector32;
namespace Lanvirex.Application;

public class PrdOperReportStartWorkInput
{
    public long DispatchId { get; set; }


    public long OperEmpId { get; set; }


    /// <summary>
    /// 设备id
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 今日适用的刀垫List
    /// </summary>
    public List<long>? CutterIds { get; set; }

    /// <summary>
    /// 开工时间
    /// </summary>
    public DateTime StartTime { get; set; }

}

public class PrdOperReportFinishWorkInput
{
    public long EntryId { get; set; }

    public decimal ExecQty { get; set; }

    public long ReportEmpId { get; set; }


    /// <summary>
    /// 设备id
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 完工时间
    /// </summary>
    public DateTime FinishTime { get; set; }

}


public class PrdOperReportGetCutterForMiEntryEquipmentInput
{
    public long EntryId { get; set; }

    public long EquipmentId { get; set; }
}

/// <summary>
/// 工序汇报单服务：审核时把合格、不合格、完工数量回写到制令单工序，反审核时扣回，
/// 并刷新派工单与制令单状态；另提供按派工单开工、按工序完工与查询可用刀具。
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdOperReport", Order = 100)]
public class PrdOperReportService : PrdBaseBillService<PrdOperReport>, IDynamicApiController, ITransient
{
    public PrdOperReportService(IServiceProvider serviceProvider, SqlSugarRepository<PrdOperReport> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>开工</summary>
    [HttpPost("startWork")]
    public async Task StartWork(PrdOperReportStartWorkInput input)
    {
        // A null cutter list becomes an empty list, so the handler always receives a list.
        await PrdOperProcess.GetOperProcess(ServiceProvider, input.DispatchId).StartWork(new PrdOperProcessStartWorkInfo
        {
            OperEmpId = input.OperEmpId,
            EquipmentId = input.EquipmentId,
            StartTime = input.StartTime,
            CutterIds = input.CutterIds ?? new List<long>()
        });
    }

    /// <summary>按制令单工序完工，完工数量全部计为合格，返回工序汇报单Id</summary>
    [HttpPost("finishWork")]
    public async Task<long> FinishWork(PrdOperReportFinishWorkInput input)
    {
        // The lookup matches on EntryId and throws a friendly error when no row exists; the row's
        // Id is then passed on as MiId.
        var entry = await Rep.Change<PrdMiEntry>().GetFirstAsync(u => u.EntryId == input.EntryId)
            ?? throw Oops.Bah($"制令单工序[{input.EntryId}]不存在");
        // The whole ExecQty is reported as qualified and no unqualified quantity is sent; the id
        // that the handler returns is passed back to the caller.
        return await PrdOperProcess.ProjGetOperProcessByMiEntry(ServiceProvider, entry.Id, entry.EntryId).FinishWork(new PrdOperProcessFinishWorkInfo
        {
            MiId = entry.Id,
            MiEntryId = entry.EntryId,
            ReportEmpId = input.ReportEmpId,
            EquipmentId = input.EquipmentId,
            QualifiedQty = input.ExecQty,
            FinishTime = input.FinishTime
        });
    }

    /// <summary>工序在设备上可用的模具刀具</summary>
    [HttpPost("getCutterForMiEntryEquipment")]
    public async Task<List<EngCutter>> GetCutterForMiEntryEquipment(PrdOperReportGetCutterForMiEntryEquipmentInput input)
    {
        // This is the same lookup as in FinishWork, so an unknown EntryId fails here before any
        // handler is resolved.
        var entry = await Rep.Change<PrdMiEntry>().GetFirstAsync(u => u.EntryId == input.EntryId)
            ?? throw Oops.Bah($"制令单工序[{input.EntryId}]不存在");
        return await PrdOperProcess.ProjGetOperProcessByMiEntry(ServiceProvider, entry.Id, entry.EntryId).GetCutterForEquipment(input.EquipmentId);
    }

    /// <summary>
    /// The base audit logic runs first, then the report's quantities are added to the process
    /// entry.
    /// </summary>
    protected override void OnAfterAudit(PrdOperReport entity)
    {
        base.OnAfterAudit(entity);
        PostQty(entity, 1);
    }

    /// <summary>
    /// The sign -1 reverses exactly what auditing added, so audit followed by un-audit leaves the
    /// entry totals unchanged.
    /// </summary>
    protected override void OnAfterUnAudit(PrdOperReport entity)
    {
        base.OnAfterUnAudit(entity);
        PostQty(entity, -1);
    }

    /// <summary>
    /// The sign scales each quantity before it is added. For example, an entry with QualifiedQty
    /// 100 and a report with QualifiedQty 20 gives 120 after audit and 100 again after un-audit.
    /// Unlike the endpoints, this method uses synchronous repository calls.
    /// </summary>
    private void PostQty(PrdOperReport entity, int sign)
    {
        var entry = Rep.Change<PrdMiEntry>().GetFirst(u => u.EntryId == entity.MiEntryId)
            ?? throw Oops.Bah($"制令单工序[{entity.MiEntryId}]不存在");
        entry.QualifiedQty += sign * entity.QualifiedQty;
        entry.UnqualifiedQty += sign * entity.UnQualifiedQty;
        entry.FinishQty += sign * entity.FinishQty;
        // All three totals are saved in one update before any status refresh is requested.
        Rep.Change<PrdMiEntry>().Update(entry);
        // A report with a positive DispatchId refreshes only that dispatch. Otherwise only the
        // order identified by MiId is refreshed.
        if (entity.DispatchId > 0)
            ServiceProvider.GetService<PrdDispatchService>().RefreshStatus(new List<long> { entity.DispatchId });
        else
            ServiceProvider.GetService<PrdMiService>().RefreshStatus(new List<long> { entity.MiId });
    }
}
