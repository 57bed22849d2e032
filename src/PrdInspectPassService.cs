/*
 * Serves a scan-driven reporting desk for pass-station operations on production orders (PrdMi). It
 * resolves scanned employee, bill and SN barcodes into order, dispatch and operation data, lists
 * dispatches with computed executable quantities, and records start-work and finish-work. Scanning
 * normally goes through QueryOperList or QueryFinishBySn, whose output the client edits and sends
 * back to FinishWork. FinishWork normalizes the OK/NG rows, adds to or creates draft operation
 * reports, audits them and refreshes order status. Queries reach other entity tables through
 * _miRep.Change<T>(). The two write methods run inside one SqlSugar unit of work per request and
 * commit only after every row succeeds.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Magicodes.ExporterAndImporter.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 报工台服务类.PrdOperReportDesk.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdInspectPass", Order = 100)]
public class PrdInspectPassService : IDynamicApiController
{
    /// <summary>
    /// Kept so that per-call services can be resolved later: BdEmployeeModel, PrdOperReportService,
    /// PrdMiService and the PrdOperProcess factories.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Main repository. Most queries switch it to other entity types with Change&lt;T&gt;(), so
    /// they share its context and unit-of-work scope.
    /// </summary>
    private readonly SqlSugarRepository<PrdMi> _miRep;

    private readonly SqlSugarRepository<SysFile> _fileRep;

    /// <summary>
    /// Reads system configuration switches by code, such as the next-operation quantity rule.
    /// </summary>
    private readonly SysConfigService _configService;

    /// <summary>
    /// Supplies the logged-in user's id for finding the bound employee.
    /// </summary>
    private readonly UserManager _userManager;

    public PrdInspectPassService(IServiceProvider serviceProvider, UserManager userManager)
    {
        _serviceProvider = serviceProvider;
        _userManager = userManager;

        // GetService returns null when the type is not registered, and no null check follows.
        _miRep = _serviceProvider.GetService<SqlSugarRepository<PrdMi>>();
        _fileRep = _serviceProvider.GetService<SqlSugarRepository<SysFile>>();

        _configService = App.GetService<SysConfigService>(serviceProvider);
    }

    /// <summary>
    /// 获取当前登录人员信息
    /// </summary>
    /// <returns></returns>
    public async Task<BdEmployee> GetDefaultReportEmployee()
    {
        // Returns the first enabled employee whose BindUserId equals the current user. SqlSugar's
        // GetFirstAsync yields null when none matches.
        return await _miRep.Change<BdEmployee>().GetFirstAsync(u => u.BindUserId == _userManager.UserId && u.IsForbid == false);
    }
    /// <summary>
    /// 是否制令单人员
    /// </summary>
    /// <returns></returns>
    public Task<PrdOperReportDeskScanEmpOutput> IsScanEmp(string scanCode)
    {
        // Resolved on every call, so any parsing state in BdEmployeeModel is not shared between
        // requests.
        BdEmployeeModel prdOperEmp = _serviceProvider.GetService<BdEmployeeModel>();
        // flag reports whether the scan code has the employee-code format. The lookup below runs
        // either way, using whatever empNumber TryParse produced.
        bool flag = prdOperEmp.TryParse(scanCode, out string empNumber);

        // Only enabled employees match. Employee is null when no number matches, so the client
        // must check both IsEmp and Employee.
        BdEmployee employee = _miRep.Change<BdEmployee>().AsQueryable().Where(u => u.IsForbid == false && u.Number == empNumber).First();
        PrdOperReportDeskScanEmpOutput output = new() { IsEmp = flag, Employee = employee };
        // The query is synchronous, so the result is wrapped in a completed task to fit the async
        // API shape.
        return Task.FromResult(output);
    }

    /// <summary>
    /// 查询制令单工序列表
    /// </summary>
    /// <param name="scanCode"></param>
    /// <returns></returns>
    public async Task<PrdOperReportDeskMiOperInfo> QueryOperList(string scanCode)
    {
        (string billNo, int operNo) = PrdOperProcess.ScanCodeParsing(scanCode);

        // The parsed bill number is first tried as a dispatch bill. If no dispatch matches, it is
        // later treated as an order or barcode number.
        PrdDispatch dispatch = await _miRep.Change<PrdDispatch>().GetFirstAsync(u => u.BillNo == billNo);
        // A found dispatch must be audited and still new or in progress. Any other state fails
        // with error 1001 and the dispatch bill number.
        if (dispatch != null && (dispatch.DocumentStatus != DocumentStatus.已审核 || (dispatch.DispatchStatus != PrdDispatchStatus.新单 && dispatch.DispatchStatus != PrdDispatchStatus.执行中)))
        {
            throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1001, dispatch.BillNo);
        }

        PrdMiEntry? curMiEntry = null;
        // A PrdMi-sourced barcode with the same text overrides the parsed values: its source bill
        // number and current operation become billNo and operNo.
        BdBarcode barcode = await _miRep.Change<BdBarcode>().GetFirstAsync(u => u.Barcode == billNo && u.SrcBillKey == nameof(PrdMi));
        if (barcode != null)
        {
            // When the barcode is locked to one order entry for reporting, that entry is loaded
            // first. An emergency stop on it blocks the scan.
            if (barcode.OperReportMiEntryId.HasValue)
            {
                curMiEntry = await _miRep.Change<PrdMiEntry>().GetFirstAsync(u => u.EntryId == barcode.OperReportMiEntryId.Value);
                if (curMiEntry?.IsEmergencyStop == true)
                {
                    throw Oops.Bah("本工序已急停，不允许报工");
                }
            }

            billNo = barcode.SrcBillNo;
            // A null CurOperNo becomes 0, which later means no operation was chosen and the
            // dispatch's operation is used instead.
            operNo = barcode.CurOperNo ?? 0;
        }

        // IncludeNavCol loads Entries and each entry's Oper, which the operation list below reads.
        // The order is found by the dispatch's MiId when a dispatch exists, otherwise by BillNo or
        // EsBillNo.
        PrdMi mi = await _miRep.AsQueryable().IncludeNavCol()
            .WhereIF(dispatch != null, u => u.Id == dispatch.MiId)
            .WhereIF(dispatch == null, u => u.BillNo == billNo || u.EsBillNo == billNo)
            .FirstAsync();

        if (mi == null)
        {
            throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1000, billNo);
        }

        // Stays 0 when a dispatch was found, so CurOperId and CurOperNo in the output fall back to
        // the dispatch's values.
        long curOperId = 0;
        if (dispatch == null && operNo > 0)
        {
            // On PrdMiEntry, Id holds the parent order id and EntryId is the row key, so this
            // picks the order's row with that operation number.
            PrdMiEntry curEntry = await _miRep.Change<PrdMiEntry>().GetFirstAsync(u => u.Id == mi.Id && u.OperNo == operNo);
            if (curEntry == null)
            {
                throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1002, billNo, operNo);
            }

            // ??= keeps the entry already fixed by the barcode's OperReportMiEntryId, and uses the
            // operation-number row only when none was set.
            curMiEntry ??= curEntry;
            curOperId = curEntry.OperId;
        }

        // Only barcode scans that name an operation must hit a pass-station operation. If
        // curMiEntry is still null here, the check fails as well.
        if (barcode != null && operNo > 0)
        {
            ValidateInspectPassOperFunction(curMiEntry?.IsCheckPassStation);
        }

        // Passed into each row's executable-quantity calculation. When true, every later operation
        // is limited by its predecessor's qualified quantity.
        bool sysNextSetting = await _configService.GetConfigValueByCode<bool>("prd_oper_repor_next_setting");
        PrdOperReportDeskMiOperInfo info = new()
        {
            CurMiId = mi.Id,
            CurMiBillNo = mi.BillNo,
            CurDispatchId = dispatch?.Id,
            CurOperId = curOperId > 0 ? curOperId : dispatch?.OperId,
            CurOperNo = operNo > 0 ? operNo : dispatch?.OperNo,
            CurBarcodeId = barcode?.Id,
            CurBarcode = barcode?.Barcode,
            OperList = mi.Entries.Select((entry, index) =>
            {
                // The predecessor is the previous entry in the loaded list order. The first entry
                // has none.
                PrdMiEntry prevMiEntry = index > 0 ? mi.Entries[index - 1] : null;
                PrdOperReportDeskOper info = new()
                {
                    MiEntryId = entry.EntryId,
                    OperNo = entry.OperNo,
                    OperId = entry.OperId,
                    OperNumber = entry.Oper.Number,
                    OperName = entry.Oper.Name,
                    OperQty = entry.OperQty,
                    TransOutQty = entry.TransOutQty,
                    ReceiveQty = entry.ReceiveQty,
                    FinishQty = entry.FinishQty,
                    QualifiedQty = entry.QualifiedQty,
                    UnqualifiedQty = entry.UnqualifiedQty,
                    ReworkQty = entry.ReworkQty,
                    ScrapQty = entry.ScrapQty,
                    OutSrcQty = entry.OutSrcQty,
                    CanExecQty = GetMiEntryCanExecQty(prevMiEntry, entry, sysNextSetting),
                    IsOutSrc = entry.IsOutSrc,
                    OperStatus = entry.OperStatus
                };
                return info;
            }).ToList()
        };

        return info;
    }

    /// <summary>
    /// 计算工序可执行数量
    /// </summary>
    /// <param name="prevMiEntry"></param>
    /// <param name="curMiEntry"></param>
    /// <param name="sysNextSetting"></param>
    /// <returns></returns>
    private decimal GetMiEntryCanExecQty(PrdMiEntry prevMiEntry, PrdMiEntry curMiEntry, bool sysNextSetting)
    {
        // Returns the quantity still open for curMiEntry. Example: previous qualified 80, dispatch
        // 100, finished 30. With the routing rule on this gives min(80,100)-30=50, with it off
        // 100-30=70. The result is not clamped and can be negative.
        bool engRouting = sysNextSetting || curMiEntry.IsPreOperStartCheck;
        if (prevMiEntry == null)
        {
            // The first operation has no upstream limit, whatever the settings are.
            return curMiEntry.DispatchQty - curMiEntry.FinishQty;//可执行数
        }
        else if (engRouting)
        {
            return Math.Min(prevMiEntry.QualifiedQty, curMiEntry.DispatchQty) - curMiEntry.FinishQty;
        }

        return curMiEntry.DispatchQty - curMiEntry.FinishQty;//可执行数
    }

    /// <summary>
    /// Only an explicit true passes. Both null and false reject the operation as unsuited to this
    /// reporting function.
    /// </summary>
    private static void ValidateInspectPassOperFunction(bool? isCheckPassStation)
    {
        if (isCheckPassStation != true)
        {
            throw Oops.Bah("当前工序与报工功能不匹配");
        }
    }

    /// <summary>
    /// 根据SN查询报工
    /// </summary>
    /// <returns></returns>
    [HttpGet("queryFinishBySn")]
    public async Task<PrdOperReportDeskDispatchInfo> QueryFinishBySn(string scanCode)
    {
        // 第一步
        var barcode = await _miRep.Change<BdBarcode>().AsQueryable()
            .Where(u => u.Barcode == scanCode && u.SrcBillKey == nameof(PrdMi))
            .Select(u => new { u.Id, u.Barcode, u.Qty, u.SrcBillId, u.SrcBillNo, u.CurOperId, u.CurOperNo, u.OperReportMiEntryId })
            .FirstAsync();
        if (barcode == null)
        {
            throw Oops.Bah("未找到SN条码信息");
        }

        // 第二步
        var miInfo = await _miRep.AsQueryable().LeftJoin<BdMaterial>((m, mat) => m.MaterialId == mat.Id)
            .Where((m, mat) => m.Id == barcode.SrcBillId || m.BillNo == barcode.SrcBillNo)
            .Select((m, mat) => new { m.Id, m.BillNo, m.EsBillNo, m.OrderBillNo, m.MaterialId, MaterialNumber = mat.Number, MaterialName = mat.Name, MaterialSpecification = mat.Specification })
            .FirstAsync();
        if (miInfo == null)
        {
            throw Oops.Bah("未找到SN对应的生产制令单");
        }

        // Candidate rows are all operation entries of that order, with their operation master data
        // joined.
        var row = _miRep.Change<PrdMiEntry>().AsQueryable()
            .LeftJoin<EngOper>((me, o) => me.OperId == o.Id)
            .Where((me, o) => me.Id == miInfo.Id);
        // The narrowing runs in order of precedence: locked report entry, then current operation
        // id, then current operation number. With none of them set, the first entry the query
        // returns is used.
        if (barcode.OperReportMiEntryId.HasValue)
        {
            row = row.Where((me, o) => me.EntryId == barcode.OperReportMiEntryId.Value);
        }
        else if (barcode.CurOperId.HasValue)
        {
            row = row.Where((me, o) => me.OperId == barcode.CurOperId.Value);
        }
        else if (barcode.CurOperNo.HasValue)
        {
            row = row.Where((me, o) => me.OperNo == barcode.CurOperNo.Value);
        }

        var queryRow = await row.Select((me, o) =>
            new
            {
                EntryId = me.EntryId,
                me.OperId,
                me.OperNo,
                me.OperQty,
                me.FinishQty,
                me.IsOutSrc,
                me.IsEmergencyStop,
                OperNumber = o.Number,
                OperName = o.Name,
                me.IsFirstInspect,
                me.FirstInspectResult,
                me.IsCheckPassStation
            })
            .FirstAsync();
        if (queryRow == null)
        {
            throw Oops.Bah("未找到SN当前工序信息");
        }

        // Checks run in this order: emergency stop, pass-station operation, then first inspection.
        // The first that fails decides the error.
        if (queryRow.IsEmergencyStop)
        {
            throw Oops.Bah("本工序已急停，不允许报工");
        }

        ValidateInspectPassOperFunction(queryRow.IsCheckPassStation);

        // If first inspection is required, its result must be NotFault. A missing result also
        // blocks reporting.
        if (queryRow.IsFirstInspect && queryRow.FirstInspectResult != QmInspectResult.NotFault)
        {
            throw Oops.Bah("本工序首检未完成或检验结果不合格，不允许报工");
        }

        // 第三步
        if (await App.GetRequiredService<SysConfigService>().GetConfigValueByCode<bool>("prd_bom_validate"))
        {
            PrdBomVerification verifyRow = await _miRep.Change<PrdBomVerification>().GetFirstAsync(f => f.PrdMiId == miInfo.Id);
            if (verifyRow == null || verifyRow.IsVerified == false)
            {
                throw Oops.Bah("制令单没有通过物料核对校验");
            }
        }

        // 第四步
        var lastStartWork = await _miRep.Change<PrdOperStartWorkBarcode>().AsQueryable()
            .InnerJoin<PrdOperStartWork>((b, s) => b.StartWorkId == s.Id)
            .LeftJoin<PrdDispatch>((b, s, d) => s.DispatchId == d.Id)
            .LeftJoin<BdEmployee>((b, s, d, emp) => s.OperEmpId == emp.Id)
            .LeftJoin<EngEquipment>((b, s, d, emp, eq) => s.EquipmentId == eq.Id)
            .Where((b, s) => b.BarcodeId == barcode.Id && s.OperReportId == null)
            .OrderBy((b, s) => s.Id, OrderByType.Desc)
            .Select((b, s, d, emp, eq) =>
            new
            {
                Id = s.Id,
                DispatchId = s.DispatchId,
                DispatchBillNo = d.BillNo,
                StartTime = s.StartTime,
                OperEmpId = s.OperEmpId,
                OperEmpNumber = emp.Number,
                OperEmpName = emp.Name,
                EquipmentId = s.EquipmentId,
                EquipmentNumber = eq.Number,
                EquipmentName = eq.Name
            })
            .FirstAsync();

        // Clamped at zero. Example: OperQty 10 and FinishQty 12 give 0, not -2.
        decimal canExecQty = Math.Max(queryRow.OperQty - queryRow.FinishQty, 0);
        // Fields from the start-work record default to 0 or null when none exists. QualifiedQty
        // starts at the barcode quantity and OkNg stays null for the operator to fill in.
        PrdOperReportDeskDispatchInfo info = new()
        {
            DispatchId = lastStartWork?.DispatchId ?? 0,
            DispatchBillNo = lastStartWork?.DispatchBillNo,
            MiEntryId = queryRow.EntryId,
            MiId = miInfo.Id,
            MiBillNo = miInfo.BillNo,
            MiEsBillNo = miInfo.EsBillNo,
            OperEmp = lastStartWork?.OperEmpId == null ? null : new BdEmployee() { Id = lastStartWork.OperEmpId.Value, Number = lastStartWork.OperEmpNumber, Name = lastStartWork.OperEmpName },
            Equipment = lastStartWork?.EquipmentId == null ? null : new EngEquipment() { Id = lastStartWork.EquipmentId.Value, Number = lastStartWork.EquipmentNumber, Name = lastStartWork.EquipmentName },
            StartTime = lastStartWork?.StartTime,
            OperQty = queryRow.OperQty,
            FinishQty = queryRow.FinishQty,
            CanExecQty = canExecQty,
            QualifiedQty = barcode.Qty,
            UnQualifiedQty = 0,
            DefectReasons = [],
            EquipmentTime = 0,
            IsLastReport = false,
            IsReleaseEquipment = false,
            OrderBillNo = miInfo.OrderBillNo,
            MaterialId = miInfo.MaterialId,
            MaterialNumber = miInfo.MaterialNumber,
            MaterialName = miInfo.MaterialName,
            MaterialSpecification = miInfo.MaterialSpecification,
            OperId = queryRow.OperId,
            OperNo = queryRow.OperNo,
            OperNumber = queryRow.OperNumber,
            OperName = queryRow.OperName,
            IsOutSrc = queryRow.IsOutSrc,
            Memo = null,
            OperStartWorkId = lastStartWork?.Id,
            BarcodeId = barcode.Id,
            Barcode = barcode.Barcode,
            BarcodeQty = barcode.Qty,
            IsCheckPassStation = queryRow.IsCheckPassStation,
            OkNg = null
        };

        return info;
    }

    /// <summary>
    /// 查询报工台派工列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("queryDispatchList")]
    public async Task<SqlSugarPagedList<PrdOperReportDeskDispatchInfo>> QueryDispatchList(PrdOperReportDeskQueryDispatchListInput input)
    {
        // Only the first query field is used, as a substring match over order, material and
        // dispatch numbers and names.
        string field = input.QueryFields?.FirstOrDefault();

        // Left joins keep orders that have no in-progress or finished dispatch, with dispatch,
        // entry and report columns null. The report join keeps only last reports by the dispatch's
        // employee for the same order and operation.
        SqlSugarPagedList<PrdOperReportDeskDispatchInfo> queryDispatchData = await _miRep.Change<PrdMi>().AsQueryable()
            .LeftJoin<PrdDispatch>((u, dis) => u.Id == dis.MiId && (dis.DispatchStatus == PrdDispatchStatus.执行中 || dis.DispatchStatus == PrdDispatchStatus.已完工))
            .LeftJoin<BdMaterial>((u, dis, mat) => u.MaterialId == mat.Id)
            .LeftJoin<BdEmployee>((u, dis, mat, emp) => dis.OperEmpId == emp.Id)
            .LeftJoin<EngEquipment>((u, dis, mat, emp, eq) => dis.EquipmentId == eq.Id)

            .LeftJoin<PrdMiEntry>((u, dis, mat, emp, eq, mie) => mie.Id == u.Id && mie.OperNo == dis.OperNo)
            .LeftJoin<EngOper>((u, dis, mat, emp, eq, mie, o) => o.Id == mie.OperId)
            .LeftJoin<PrdOperReport>((u, dis, mat, emp, eq, mie, o, opra) => emp.Id == opra.ReportEmpId && dis.MiId == opra.MiId && dis.OperNo == opra.OperNo && opra.IsLastReport == true)

            .Where(u => u.IsDraft == false && u.DocumentStatus == DocumentStatus.已审核
                && (input.EndOperType == 0 || u.ProdStatus == PrdProdStatus.已下达) && u.VirtualMaterialType != PrdVirtualMaterialType.虚拟件)
            .WhereIF(!string.IsNullOrWhiteSpace(field), (u, dis, mat) => u.BillNo.Contains(field) || mat.Number.Contains(field)
                || mat.Name.Contains(field) || mat.Specification.Contains(field) || dis.BillNo.Contains(field))
            .WhereIF(input.OperCategoryId.HasValue, (u, dis, mat, emp, eq, mie , o) => o.OperCategoryId == input.OperCategoryId)
            .WhereIF(input.EndOperType == 0, u => u.ProdStatus == PrdProdStatus.已完工 || u.ProdStatus == PrdProdStatus.强制关闭)
            .WhereIF(input.EndOperType == 1, u => u.ProdStatus != PrdProdStatus.已完工 && u.ProdStatus != PrdProdStatus.强制关闭)
            .Select((u, dis, mat, emp, eq, mie, o, opra) => new PrdOperReportDeskDispatchInfo
            {
                MiId = u.Id,
                MiBillNo = u.BillNo,
                MiEsBillNo = u.EsBillNo,
                OrderBillNo = u.OrderBillNo,
                SalBillNo = u.SalBillNo,
                MaterialId = mat.Id!,
                MaterialNumber = mat.Number,
                MaterialName = mat.Name,
                MaterialSpecification = mat.Specification,
                DispatchId = dis.Id,
                DispatchBillNo = dis.BillNo,
                MiEntryId = mie.EntryId,
                OperEmp = emp,
                Equipment = eq,
                StartTime = opra.StartTime,
                EquipmentTime = opra.EquipmentTime,
                UsedHumanTime = opra.UsedHumanTime,
                IsLastReport = opra.IsLastReport,
                IsReleaseEquipment = opra.IsReleaseEquipment,
                DefectReasons = opra.PrdOperReportDefectReasons.Select(d => d.QmDefectReason).ToList(),
                OperId = o.Id,
                OperNo = mie.OperNo,
                OperNumber = o.Number,
                OperName = o.Name,
                OperQty = mie.OperQty,
                FinishQty = mie.FinishQty,
                QualifiedQty = opra.QualifiedQty,
                UnQualifiedQty = opra.UnQualifiedQty,
                CanExecQty = opra.IsLastReport == true ? 0 :
                    (SqlFunc.Subqueryable<PrdMiEntry>().Where(f => f.Id == mie.Id && f.OperNo < mie.OperNo).Any()
                    ? SqlFunc.Subqueryable<PrdMiEntry>().Where(f => f.Id == mie.Id && f.OperNo < mie.OperNo)
                        .OrderByDesc(f => f.OperNo).Select(f => SqlFunc.IsNull(f.QualifiedQty, 0))
                    : SqlFunc.IsNull(mie.DispatchQty, 0))
                    - SqlFunc.IsNull(mie.FinishQty, 0),
                IsOutSrc = mie.IsOutSrc,
                Memo = mie.Memo
            })
            .Mapper(f => f.OperEmp = new BdEmployee { Id = f.OperEmp.Id, Number = f.OperEmp.Number, Name = f.OperEmp.Name })
            .Mapper(f => f.Equipment = new EngEquipment { Id = f.Equipment.Id, Number = f.Equipment.Number, Name = f.Equipment.Name })
            .OrderBy(u => u.MiId)
            .ToPagedListAsync(input.Page, input.PageSize);

        // Null employee or equipment objects are replaced with placeholders (Id 0, empty strings),
        // so clients always get an object.
        foreach (var item in queryDispatchData.Items)
        {
            if (item.OperEmp == null)
                item.OperEmp = new BdEmployee { Id = 0, Number = string.Empty, Name = string.Empty };

            if (item.Equipment == null)
                item.Equipment = new EngEquipment { Id = 0, Number = string.Empty, Name = string.Empty };
        }

        // ToList builds a new list but holds the same item objects, so the changes made inside
        // show up in the returned page.
        await FillDispatchOtherInfoWithStartWork(queryDispatchData.Items.ToList());
        return queryDispatchData;
    }

    /// <summary>
    /// 调取部分设备数据
    /// </summary>
    /// <param name="items"></param>
    private async Task FillDispatchOtherInfoWithStartWork(List<PrdOperReportDeskDispatchInfo> items)
    {
        // Collects the start-work ids of the page and loads those records in one query, with
        // navigation properties.
        var operStartWorkIds = items.Select(u => u.OperStartWorkId).ToList();
        var voList = await _miRep.Change<PrdOperStartWork>().AsQueryable().IncludeNavCol(false)
            .Where(t1 => operStartWorkIds.Contains(t1.Id))
            .ToListAsync();

        foreach (var item in items)
        {
            var vo = voList.FirstOrDefault(u => u.Id == item.OperStartWorkId);
            if (vo != null)
            {
                // Equipment is overwritten only when the start-work record has one. Employee and
                // start time are always taken from the record.
                if (vo.Equipment != null) item.Equipment = vo.Equipment;
                item.OperEmp = vo.OperEmp;
                item.StartTime = vo.StartTime;
            }
        }
    }

    /// <summary>
    /// 完工
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("finishWork")]
    public async Task<string> FinishWork(PrdOperReportDeskFinishWorkInput input)
    {
        // A validation pass runs before any database work. Each row is normalized with a 1-based
        // row number. Because NG moves the whole quantity to unqualified, every NG row needs
        // defect reasons.
        for (int i = 0; i < input.FinishWorkInfos.Count; i++)
        {
            PrdOperProcessFinishWorkInfo info = input.FinishWorkInfos[i];
            NormalizeInspectPassFinishWorkInfo(info, i + 1);
            if (info.UnQualifiedQty > 0 && (info.DefectReasons == null || info.DefectReasons.Count == 0))
            {
                throw Oops.Bah($"行[{i + 1}]存在不合格数量, 不良原因必填");
            }
        }

        // Report employee ids start at 1, so 0 or less means none was chosen.
        if (input.ReportEmpId <= 0)
        {
            throw Oops.Bah("请选择汇报员工");
        }

        // All rows, the audit and the status refresh share this unit of work. An exception
        // anywhere skips Commit, and Dispose runs in finally.
        SugarUnitOfWork uow = _miRep.RootContext.CreateContext(_miRep.Context.Ado.IsNoTran());
        try
        {
            PrdOperReportService operReportService = _serviceProvider.GetService<PrdOperReportService>();
            List<long> pendingAuditIds = [];
            List<long> affectedMiIds = [];
            // Set when any pass-station row is NG. It decides whether quantity overrides reach
            // RefreshStatus.
            bool hasNgResult = false;
            // Per NG entry, this holds the entry's QualifiedQty as read before this call. TryAdd
            // keeps the first value if several NG rows hit one entry.
            Dictionary<long, decimal> qualifiedQtyOverridesByEntryId = [];
            // Per entry, the sum of qualified quantities from OK rows in this call.
            Dictionary<long, decimal> okQualifiedQtyDeltaByEntryId = [];
            foreach (var item in input.FinishWorkInfos)
            {
                item.ReportEmpId = input.ReportEmpId;
                // Marks every row as coming from the pass-station function for the downstream
                // processing.
                item.FuncKey = "prdInspectPass";
                // Rows with a dispatch are resolved through it. Rows without one must carry both
                // order id and entry id, or the whole request fails.
                PrdOperProcess process = item.DispatchId > 0 ? PrdOperProcess.ProjGetOperProcess(_serviceProvider, item.DispatchId) :
                    (item.MiId == 0 || item.MiEntryId == 0 ? throw Oops.Bah("无派工完工时制令单Id与制令单分录Id不能为空") :
                    PrdOperProcess.ProjGetOperProcessByMiEntry(_serviceProvider, item.MiId, item.MiEntryId));

                // Pass-station operations require OK/NG. For other operations OK/NG and repair are
                // cleared, but quantities already reshaped by normalization stay as they are.
                if (process.CurrentEntry.MiEntry.IsCheckPassStation == true && string.IsNullOrWhiteSpace(item.OkNg))
                {
                    throw Oops.Bah($"工序[{process.CurrentEntry.MiEntry.Oper?.Name ?? process.CurrentEntry.MiEntry.OperNo.ToString()}]要求录入OK/NG");
                }
                if (process.CurrentEntry.MiEntry.IsCheckPassStation != true)
                {
                    item.OkNg = null;
                    item.IsRepair = false;
                }
                else if (item.OkNg == "NG")
                {
                    hasNgResult = true;
                }

                long curMiId = process.CurrentMi.Id;
                long curMiEntryId = process.CurrentEntry.MiEntry.EntryId;
                long curDispatchId = process.CurrentDispatch?.Id ?? 0L;

                if (!affectedMiIds.Contains(curMiId))
                {
                    affectedMiIds.Add(curMiId);
                }

                if (item.OkNg == "NG")
                {
                    qualifiedQtyOverridesByEntryId.TryAdd(curMiEntryId, process.CurrentEntry.MiEntry.QualifiedQty);
                }
                else if (item.OkNg == "OK" && item.QualifiedQty > 0)
                {
                    AddQualifiedQtyDelta(okQualifiedQtyDeltaByEntryId, curMiEntryId, item.QualifiedQty);
                }

                // A draft report by the same employee for the same order, entry and dispatch (0
                // when none) is added to instead of creating a second one.
                PrdOperReport existingReport = await _miRep.Change<PrdOperReport>().AsQueryable()
                    .Where(r => r.ReportEmpId == input.ReportEmpId && r.MiId == curMiId
                        && r.MiEntryId == curMiEntryId && r.DispatchId == curDispatchId
                        && r.DocumentStatus == DocumentStatus.草稿)
                    .FirstAsync();

                long reportId;
                if (existingReport != null)
                {
                    existingReport.QualifiedQty += item.QualifiedQty;
                    decimal workTime = process.CurrentEntry.MiEntry.WorkTime;
                    existingReport.UnQualifiedQty += item.UnQualifiedQty;
                    // FinishQty is recomputed from the running totals. ActualTime grows by
                    // quantity times the entry's WorkTime: 5 pieces at 2 add 10.
                    existingReport.FinishQty = existingReport.QualifiedQty + existingReport.UnQualifiedQty;
                    existingReport.ActualTime += (item.QualifiedQty + item.UnQualifiedQty) * workTime;
                    string addReasons = item.GetDefectReasonsToString();
                    if (!string.IsNullOrEmpty(addReasons))
                    {
                        // New defect reasons are appended to the existing list with a comma.
                        existingReport.DefectReasons = string.IsNullOrEmpty(existingReport.DefectReasons) ? addReasons : existingReport.DefectReasons + "," + addReasons;
                    }

                    await _miRep.Change<PrdOperReport>().UpdateAsync(existingReport);
                    reportId = existingReport.Id;

                    // Each detailed barcode line is applied to the existing report.
                    foreach (PrdOperReportDeskBarcodeDetail detail in item.BarcodeDetails)
                    {
                        await process.ProcessProjFinishWorkBarcodeLineAsync(existingReport, detail, item.FuncKey);
                    }

                    // A single barcode with no detail lines becomes one line. It is marked
                    // unfinished when the result is NG.
                    if (item.BarcodeDetails.Count == 0 && item.BarcodeId.HasValue)
                    {
                        PrdOperReportDeskBarcodeDetail line = new()
                        {
                            BarcodeId = item.BarcodeId.Value,
                            QualifiedQty = item.QualifiedQty,
                            UnQualifiedQty = item.UnQualifiedQty,
                            IsFinished = item.OkNg != "NG",
                            OkNg = item.OkNg,
                            IsRepair = item.IsRepair,
                        };
                        await process.ProcessProjFinishWorkBarcodeLineAsync(existingReport, line, item.FuncKey);
                    }
                }
                else
                {
                    if (item.BarcodeDetails.Count == 0 && item.BarcodeId.HasValue)
                    {
                        // For a new report the single barcode is moved into BarcodeDetails and
                        // BarcodeId is cleared, so ProjFinishWork receives it only as a detail
                        // line.
                        item.BarcodeDetails = [
                            new PrdOperReportDeskBarcodeDetail
                            {
                                BarcodeId = item.BarcodeId.Value,
                                QualifiedQty = item.QualifiedQty,
                                UnQualifiedQty = item.UnQualifiedQty,
                                IsFinished = item.OkNg != "NG",
                                OkNg = item.OkNg,
                                IsRepair = item.IsRepair,
                            }
                        ];
                        item.BarcodeId = null;
                    }

                    // Creates the report and returns its id. The second argument is passed as
                    // false.
                    reportId = await process.ProjFinishWork(item, false);
                }

                // Several rows can add to the same draft, so ids are deduplicated before the
                // audit.
                if (!pendingAuditIds.Contains(reportId))
                {
                    pendingAuditIds.Add(reportId);
                }
            }

            if (pendingAuditIds.Count > 0)
            {
                // All touched reports are audited in one call. The first failed result aborts the
                // request with its message, so Commit never runs.
                foreach (var result in await operReportService.AuditAsync(new IdsInput { Ids = pendingAuditIds }))
                {
                    if (!result.IsSuccess)
                    {
                        throw Oops.Bah(result.Message);
                    }
                }

                if (affectedMiIds.Count > 0)
                {
                    // Each NG entry's override becomes its earlier qualified quantity plus this
                    // call's OK quantities. Example: 40 before, OK rows of 3 and 2, gives 45.
                    foreach (long entryId in qualifiedQtyOverridesByEntryId.Keys.ToList())
                    {
                        qualifiedQtyOverridesByEntryId[entryId] += okQualifiedQtyDeltaByEntryId.GetValueOrDefault(entryId);
                    }

                    // Overrides are passed only when an NG result occurred. Otherwise
                    // RefreshStatus gets null.
                    _serviceProvider.GetService<PrdMiService>().RefreshStatus(affectedMiIds, hasNgResult, hasNgResult ? qualifiedQtyOverridesByEntryId : null);
                }
            }

            // Reached only after every row, the audit and the status refresh succeeded.
            uow.Commit();

            return "完工成功";
        }
        finally
        {
            uow?.Dispose();
        }
    }

    private static void NormalizeInspectPassFinishWorkInfo(PrdOperProcessFinishWorkInfo info, int rowNo)
    {
        // OK/NG is trimmed and upper-cased, so " ok " becomes "OK". Blank input becomes null.
        info.OkNg = string.IsNullOrWhiteSpace(info.OkNg) ? null : info.OkNg.Trim().ToUpperInvariant();

        decimal totalQty = info.QualifiedQty + info.UnQualifiedQty;
        // Without a result the row keeps its quantities as sent and repair is switched off.
        if (string.IsNullOrWhiteSpace(info.OkNg))
        {
            info.IsRepair = false;
            return;
        }

        if (info.OkNg != "OK" && info.OkNg != "NG")
        {
            throw Oops.Bah($"行[{rowNo}]的OK/NG只能填写OK或NG");
        }

        // With a result the combined quantity must be positive. Qualified 0 and unqualified 0 are
        // rejected.
        if (totalQty <= 0)
        {
            throw Oops.Bah($"行[{rowNo}]的数量必须大于0");
        }

        // The whole quantity moves to one side. Example: qualified 3 and unqualified 1 give 4
        // qualified for OK, or 4 unqualified with repair for NG.
        if (info.OkNg == "OK")
        {
            info.QualifiedQty = totalQty;
            info.UnQualifiedQty = 0;
            info.IsRepair = false;
        }
        else
        {
            info.QualifiedQty = 0;
            info.UnQualifiedQty = totalQty;
            info.IsRepair = true;
        }
    }

    private static void AddQualifiedQtyDelta(Dictionary<long, decimal> okQualifiedQtyDeltaByEntryId, long miEntryId, decimal qualifiedQty)
    {
        // Adds the first quantity for an entry and sums later ones into the same key.
        if (!okQualifiedQtyDeltaByEntryId.TryAdd(miEntryId, qualifiedQty))
        {
            okQualifiedQtyDeltaByEntryId[miEntryId] += qualifiedQty;
        }
    }

    /// <summary>
    /// 开工
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("startWork")]
    public async Task<string> StartWork(PrdOperReportDeskStartWorkInput input)
    {
        // All start-work rows are written in one unit of work. A failure on any row skips Commit
        // for the whole request.
        SugarUnitOfWork uow = _miRep.RootContext.CreateContext(_miRep.Context.Ado.IsNoTran());
        try
        {
            foreach (var item in input.StartWorkInfos)
            {
                // Start-work always goes through a dispatch, so every row needs a valid
                // DispatchId. The start time is shared by all rows.
                PrdOperProcess curProcess = PrdOperProcess.GetOperProcess(_serviceProvider, item.DispatchId);
                await curProcess.StartWork(new PrdOperProcessStartWorkInfo()
                {
                    OperEmpId = item.OperEmpId,
                    EquipmentId = item.EquipmentId,
                    StartTime = input.StartTime,
                    CutterIds = item.CutterIds,
                    BarcodeId = item.BarcodeId
                });
            }
            uow.Commit();

            return "开工成功";
        }
        finally
        {
            uow?.Dispose();
        }
    }
}
