/*
 * Loads the working context of one operation and performs start and finish reporting against it. A
 * factory builds the instance and calls Load, either from a dispatch id or, with no dispatch, from
 * an order and entry id. Load reads the order, all its entries ordered by operation number, their
 * non-cancelled dispatches and a system setting, and precomputes each entry's executable quantity
 * before fixing the current entry. StartWork and ProjFinishWork both check CanExecQty. Finishing
 * creates a report, attaches open start-work records, moves each barcode along the operation chain
 * and can audit the report.
 */
using Yitter.IdGenerator;
using Admin.NET.Core.Service;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// 工序作业：一张派工单（无派工时为制令单的一道工序）当前的制令单、工序与派工；
/// 负责开工、计算可完工数量、完工生成工序汇报单以及条码在工序间的流转。
/// </summary>
public class PrdOperProcess
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Typed for PrdMi; every other table is reached through Change&lt;T&gt;().
    /// </summary>
    private readonly SqlSugarRepository<PrdMi> _rep;

    public PrdMi CurrentMi { get; private set; }
    /// <summary>
    /// Stays null when the instance was built from an order entry without a dispatch.
    /// </summary>
    public PrdDispatch CurrentDispatch { get; private set; }
    public PrdMiEntryInfo CurrentEntry { get; private set; }
    /// <summary>制令单全部工序（按工序号）</summary>
    public List<PrdMiEntryInfo> MiEntries { get; private set; }

    /// <summary>
    /// Private, so instances only come from the factories, which run Load before returning.
    /// </summary>
    private PrdOperProcess(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _rep = App.GetService<SqlSugarRepository<PrdMi>>(serviceProvider);
    }

    /// <summary>
    /// 扫描内容为单号，或“单号#工序号”；没有工序号时为 0。
    /// </summary>
    public static (string billNo, int operNo) ScanCodeParsing(string scanCode)
    {
        var code = scanCode?.Trim() ?? "";
        var pos = code.LastIndexOf('#');
        // Example: "MO1#20" gives ("MO1", 20). "MO1" gives ("MO1", 0). "#20" has '#' at position 0
        // and gives ("#20", 0). "A#x" fails to parse and gives ("A#x", 0). With "A#1#2" the last
        // '#' splits, giving ("A#1", 2).
        if (pos > 0 && int.TryParse(code[(pos + 1)..], out var operNo))
            return (code[..pos], operNo);
        return (code, 0);
    }

    /// <summary>按派工单取工序作业</summary>
    public static PrdOperProcess GetOperProcess(IServiceProvider serviceProvider, long dispatchId)
    {
        var process = new PrdOperProcess(serviceProvider);
        var dispatch = process._rep.Change<PrdDispatch>().GetFirst(u => u.Id == dispatchId)
            ?? throw Oops.Bah($"派工单Id[{dispatchId}]不存在");
        // The order and entry come from the dispatch itself, so they always match it.
        process.Load(dispatch.MiId, dispatch.MiEntryId, dispatch);
        return process;
    }

    /// <summary>按派工单取工序作业（工序汇报台）</summary>
    public static PrdOperProcess ProjGetOperProcess(IServiceProvider serviceProvider, long dispatchId) => GetOperProcess(serviceProvider, dispatchId);

    /// <summary>无派工时按制令单工序取工序作业</summary>
    public static PrdOperProcess ProjGetOperProcessByMiEntry(IServiceProvider serviceProvider, long miId, long miEntryId)
    {
        var process = new PrdOperProcess(serviceProvider);
        process.Load(miId, miEntryId, null);
        return process;
    }

    private void Load(long miId, long miEntryId, PrdDispatch dispatch)
    {
        CurrentMi = _rep.AsQueryable().Includes(u => u.Material).First(u => u.Id == miId) ?? throw Oops.Bah($"制令单Id[{miId}]不存在");
        CurrentDispatch = dispatch;
        // Sorting happens in memory after loading, so list index 0 is the first operation and
        // neighbours are adjacent operations.
        var entries = _rep.Change<PrdMiEntry>().AsQueryable().IncludeNavCol(false).Where(u => u.Id == miId).ToList().OrderBy(u => u.OperNo).ToList();
        var entryIds = entries.Select(u => u.EntryId).ToList();
        // Cancelled dispatches are excluded from the dispatch totals.
        var dispatches = _rep.Change<PrdDispatch>().GetList(u => entryIds.Contains(u.MiEntryId) && u.IsCancel == false);
        // The async config read is blocked on here because Load is synchronous.
        var sysNextSetting = App.GetService<SysConfigService>(_serviceProvider).GetConfigValueByCode<bool>("prd_oper_repor_next_setting").GetAwaiter().GetResult();
        MiEntries = new List<PrdMiEntryInfo>();
        for (var i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            // 首道工序可做到工序数量；其后工序在系统参数 prd_oper_repor_next_setting 或本工序 IsPreOperStartCheck 为真时受上一道工序的合格数限制
            var sourceQty = i == 0 || !(sysNextSetting || entry.IsPreOperStartCheck) ? entry.OperQty : entries[i - 1].QualifiedQty;
            // Example: the previous entry has 80 qualified and this entry has 30 qualified and 5
            // unqualified. With the limit on, CanExecQty is 80-35=45; with the limit off and
            // OperQty 100, it is 65. Negative results clamp to 0.
            MiEntries.Add(new PrdMiEntryInfo
            {
                MiEntry = entry,
                IsFirstProcess = i == 0,
                IsLastProcess = i == entries.Count - 1,
                TotalDispatchQty = dispatches.Where(u => u.MiEntryId == entry.EntryId).Sum(u => u.DispatchQty),
                CanExecQty = Math.Max(sourceQty - entry.QualifiedQty - entry.UnqualifiedQty, 0),
            });
        }
        // An entry id that does not belong to this order is rejected.
        CurrentEntry = MiEntries.FirstOrDefault(u => u.MiEntry.EntryId == miEntryId)
            ?? throw Oops.Bah($"制令单[{CurrentMi.BillNo}]不存在工序分录[{miEntryId}]");
    }

    /// <summary>
    /// 还可完工的数量：工序可做数量，有派工时不超过派工数量减已完工数量。
    /// </summary>
    public decimal CanExecQty()
    {
        var qty = CurrentEntry.CanExecQty;
        if (CurrentDispatch != null)
            qty = Math.Min(qty, CurrentDispatch.DispatchQty - CurrentDispatch.FinishQty);
        return Math.Max(qty, 0);
    }

    /// <summary>本工序已领用（出库）的模具刀具</summary>
    public async Task<List<EngCutter>> GetCutterForEquipment(long equipmentId)
    {
        var operId = CurrentEntry.MiEntry.OperId;
        // Cutters are matched only by the current entry's operation, out-of-stock status and not
        // being forbidden.
        return await _rep.Change<EngCutter>().AsQueryable()
            .Where(u => u.OperId == operId && u.CutterStatus == EngCutterStatus.OutStock && u.IsForbid == false)
            .ToListAsync();
    }

    /// <summary>
    /// 开工：记下开工人员、设备、时间（及条码），派工单记下开工人员，工序置为已开工。
    /// </summary>
    public async Task StartWork(PrdOperProcessStartWorkInfo info)
    {
        var entry = CurrentEntry.MiEntry;
        // Checks run in order: emergency stop, then remaining quantity, then required equipment;
        // none of them writes anything.
        if (entry.IsEmergencyStop)
            throw Oops.Bah("本工序已急停，不允许开工");
        if (CanExecQty() <= 0)
            throw Oops.Bah($"制令单[{CurrentMi.BillNo}]工序[{entry.OperNo}]没有可开工数量");
        if (entry.NeedEquipment && info.EquipmentId == null)
            throw Oops.Bah($"工序[{entry.Oper?.Name ?? entry.OperNo.ToString()}]需要选择设备");

        // With no dispatch, DispatchId is stored as 0, and ProjFinishWork uses that same value to
        // find open start records. A default StartTime becomes the current time.
        var startWork = new PrdOperStartWork
        {
            Id = YitIdHelper.NextId(),
            MiId = CurrentMi.Id,
            MiEntryId = entry.EntryId,
            DispatchId = CurrentDispatch?.Id ?? 0,
            OperEmpId = info.OperEmpId,
            EquipmentId = info.EquipmentId,
            StartTime = info.StartTime == default ? DateTime.Now : info.StartTime,
        };
        await _rep.Change<PrdOperStartWork>().InsertAsync(startWork);
        if (info.BarcodeId.HasValue)
            await _rep.Change<PrdOperStartWorkBarcode>().InsertAsync(new PrdOperStartWorkBarcode { StartWorkId = startWork.Id, BarcodeId = info.BarcodeId.Value });

        // Only NotStarted moves to Started; later statuses are left alone.
        if (entry.OperStatus == PrdOperStatus.NotStarted)
        {
            entry.OperStatus = PrdOperStatus.Started;
            await _rep.Change<PrdMiEntry>().UpdateAsync(entry);
        }
        if (CurrentDispatch != null)
        {
            CurrentDispatch.OperEmpId = info.OperEmpId;
            await _rep.Change<PrdDispatch>().UpdateAsync(CurrentDispatch);
            // Dispatch status is refreshed after the operator is saved, so the refresh sees the
            // update.
            App.GetService<PrdDispatchService>(_serviceProvider).RefreshStatus(new List<long> { CurrentDispatch.Id });
        }
    }

    /// <summary>完工：生成并审核工序汇报单</summary>
    public Task<long> FinishWork(PrdOperProcessFinishWorkInfo info) => ProjFinishWork(info, true);

    /// <summary>
    /// 完工：按合格、不合格数量生成工序汇报单（不超过可完工数量），关联未完工的开工记录，
    /// 处理条码明细；isAudit 为 true 时立即审核（回写工序数量）。
    /// </summary>
    public async Task<long> ProjFinishWork(PrdOperProcessFinishWorkInfo info, bool isAudit)
    {
        var entry = CurrentEntry.MiEntry;
        if (entry.IsEmergencyStop)
            throw Oops.Bah("本工序已急停，不允许报工");
        // Example: 8 qualified plus 2 unqualified is 10; it must be above 0 and not above
        // CanExecQty, or nothing is written.
        var qty = info.QualifiedQty + info.UnQualifiedQty;
        if (qty <= 0)
            throw Oops.Bah("完工数量必须大于0");
        if (qty > CanExecQty())
            throw Oops.Bah($"制令单[{CurrentMi.BillNo}]工序[{entry.OperNo}]完工数量[{qty}]超出可完工数量[{CanExecQty()}]");

        var dispatchId = CurrentDispatch?.Id ?? 0;
        // The newest open start record supplies the report's StartTime; StartTime is null when
        // there is none.
        var startWork = await _rep.Change<PrdOperStartWork>().AsQueryable()
            .Where(u => u.MiEntryId == entry.EntryId && u.DispatchId == dispatchId && u.OperReportId == null)
            .OrderBy(u => u.Id, OrderByType.Desc).FirstAsync();
        // The report starts as a draft dated today. ActualTime is qty times WorkTime, for example
        // 10 × 1.5 = 15.
        var report = new PrdOperReport
        {
            Id = YitIdHelper.NextId(),
            Date = DateTime.Now.Date,
            DocumentStatus = DocumentStatus.Draft,
            ReportEmpId = info.ReportEmpId,
            MiId = CurrentMi.Id,
            MiEntryId = entry.EntryId,
            DispatchId = dispatchId,
            OperNo = entry.OperNo,
            OperId = entry.OperId,
            EquipmentId = info.EquipmentId,
            QualifiedQty = info.QualifiedQty,
            UnQualifiedQty = info.UnQualifiedQty,
            FinishQty = qty,
            ActualTime = qty * entry.WorkTime,
            EquipmentTime = info.EquipmentTime,
            StartTime = startWork?.StartTime,
            FinishTime = info.FinishTime == default ? DateTime.Now : info.FinishTime,
            IsLastReport = info.IsLastReport,
            IsReleaseEquipment = info.IsReleaseEquipment,
            DefectReasons = info.GetDefectReasonsToString(),
            PrdOperReportDefectReasons = info.DefectReasons?.Select(r => new PrdOperReportDefectReason { DefectReasonId = r.Id }).ToList(),
            Memo = info.Memo,
        };
        var reportService = App.GetService<PrdOperReportService>(_serviceProvider);
        await reportService.AddAsync(report);

        // 本工序（本派工）未完工的开工记录都归到这张汇报单
        var startWorks = await _rep.Change<PrdOperStartWork>().AsQueryable()
            .Where(u => u.MiEntryId == entry.EntryId && u.DispatchId == dispatchId && u.OperReportId == null)
            .ToListAsync();
        // Every open record for this entry and dispatch id gets the report id, so a later finish
        // no longer finds them.
        startWorks.ForEach(u => u.OperReportId = report.Id);
        await _rep.Change<PrdOperStartWork>().UpdateRangeAsync(startWorks);

        var details = info.BarcodeDetails ?? new List<PrdOperReportDeskBarcodeDetail>();
        // Without a detail list, the single BarcodeId becomes one line carrying the full
        // quantities. It counts as finished unless OkNg is exactly "NG".
        if (details.Count == 0 && info.BarcodeId.HasValue)
            details.Add(new PrdOperReportDeskBarcodeDetail { BarcodeId = info.BarcodeId.Value, QualifiedQty = info.QualifiedQty, UnQualifiedQty = info.UnQualifiedQty, IsFinished = info.OkNg != "NG", OkNg = info.OkNg, IsRepair = info.IsRepair });
        foreach (var detail in details)
            await ProcessProjFinishWorkBarcodeLineAsync(report, detail, info.FuncKey);

        if (isAudit)
        {
            // A failed audit throws its message after the report and barcodes have already been
            // written.
            var result = (await reportService.AuditAsync(new IdsInput { Ids = new List<long> { report.Id } })).First();
            if (!result.IsSuccess)
                throw Oops.Bah(result.Message);
        }
        return report.Id;
    }

    /// <summary>
    /// 条码过站：记下本工序的结果；合格的条码流转到下一道工序，已是末道工序时条码完工。
    /// </summary>
    public async Task ProcessProjFinishWorkBarcodeLineAsync(PrdOperReport report, PrdOperReportDeskBarcodeDetail detail, string funcKey)
    {
        var barcode = await _rep.Change<BdBarcode>().GetFirstAsync(u => u.Id == detail.BarcodeId)
            ?? throw Oops.Bah($"条码Id[{detail.BarcodeId}]不存在");
        var entry = CurrentEntry.MiEntry;
        barcode.OperReportMiEntryId = entry.EntryId;
        barcode.OkNg = detail.OkNg;
        barcode.IsRepair = detail.IsRepair;
        if (detail.IsFinished)
        {
            // MiEntries is sorted by operation number, so this is the next operation. Example:
            // with 10, 20 and 30, finishing 20 gives 30; finishing 30 gives null, so the barcode
            // stays on 30 and is marked finished.
            var next = MiEntries.FirstOrDefault(u => u.MiEntry.OperNo > entry.OperNo)?.MiEntry;
            barcode.OperReportMiEntryId = next?.EntryId ?? entry.EntryId;
            barcode.CurOperNo = next?.OperNo ?? entry.OperNo;
            barcode.CurOperId = next?.OperId ?? entry.OperId;
            barcode.IsFinished = next == null;
        }
        else
        {
            // A barcode that did not pass stays on the current operation, and its IsFinished flag
            // is left as it was.
            barcode.CurOperNo = entry.OperNo;
            barcode.CurOperId = entry.OperId;
        }
        await _rep.Change<BdBarcode>().UpdateAsync(barcode);
    }
}
