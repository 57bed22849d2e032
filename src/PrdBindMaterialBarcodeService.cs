/*
 * Serves the scan-driven screen where a finished-product SN is checked against its current
 * production step and reported as finished, with raw-material SNs bound to it. QueryOperList and
 * QueryFinishBySn read only: they resolve a scan to a production order, its step entries, any
 * dispatch and the latest open start-work record, and they reject stopped, uninspected or
 * mismatched steps. FinishWork normalizes and validates every row first. It then merges each row
 * into a matching draft report or creates a new one, saves the binding records under that report's
 * id, and audits all touched reports before committing one unit of work. StartWork starts each
 * dispatch's step inside its own unit of work. Other entity tables are reached through
 * `_miRep.Change<T>()`, so every query shares that repository's context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Bd.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

[ApiDescriptionSettings("默认业务分组", Name = "PrdBindMaterialBarcode", Order = 100)]
public partial class PrdBindMaterialBarcodeService : IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Repository of production orders; its `Change&lt;T&gt;()` reaches the other tables, and its
    /// root context creates the units of work in FinishWork and StartWork.
    /// </summary>
    private readonly SqlSugarRepository<PrdMi> _miRep;
    private readonly SqlSugarRepository<SysFile> _fileRep;
    /// <summary>
    /// Used only by SaveRawMaterialBarcodeRecordsAsync, which inserts the binding rows once their
    /// report id and display fields are filled.
    /// </summary>
    private readonly SqlSugarRepository<PrdBindMaterialBarcodeRecord> _bindMaterialBarcodeRecordRep;
    /// <summary>
    /// Read in QueryOperList for the global setting that makes every step wait for the previous
    /// step's qualified quantity.
    /// </summary>
    private readonly Admin.NET.Core.Service.SysConfigService _configService;
    /// <summary>
    /// Supplies the logged-in user id that GetDefaultReportEmployee matches against an employee's
    /// bound user.
    /// </summary>
    private readonly UserManager _userManager;

    public PrdBindMaterialBarcodeService(
        IServiceProvider serviceProvider, UserManager userManager)
    {
        // The provider is kept because FinishWork and IsScanEmp resolve further services from it
        // at call time.
        _serviceProvider = serviceProvider;
        _userManager = userManager;
        // Repositories are fetched from the provider rather than taken as constructor parameters;
        // `GetService` yields null for an unregistered type.
        _miRep = serviceProvider.GetService<SqlSugarRepository<PrdMi>>();
        _fileRep = serviceProvider.GetService<SqlSugarRepository<SysFile>>();
        _bindMaterialBarcodeRecordRep = serviceProvider.GetService<SqlSugarRepository<PrdBindMaterialBarcodeRecord>>();
        _configService = App.GetService<Admin.NET.Core.Service.SysConfigService>(serviceProvider);
    }

    /// <summary>
    /// 获取扫码按钮登录账号的默认汇报员工
    /// </summary>
    /// <returns></returns>
    public async Task<BdEmployee> GetDefaultReportEmployee()
    {
        // Takes the first employee bound to the current user who is not forbidden; the result is
        // null when no employee matches.
        return await _miRep.Change<BdEmployee>().GetFirstAsync(u => u.BindUserId == _userManager.UserId && !u.IsForbid);
    }

    /// <summary>
    /// 判断是否扫描到了员工的条码或工号
    /// </summary>
    /// <param name="scanCode"></param>
    /// <returns></returns>
    public Task<PrdOperReportDeskScanEmpOutput> IsScanEmp(string scanCode)
    {
        // `empNumber` comes from the scan parser; the lookup below runs whatever `isEmp` is, so
        // `Employee` can be null even when `IsEmp` is true.
        var isEmp = _serviceProvider.GetService<BdEmployeeModel>().TryParse(scanCode, out var empNumber);
        var empInfo = _miRep.Change<BdEmployee>().AsQueryable()
            .Where(u => !u.IsForbid && u.Number == empNumber)
            .First();
        // The work above is synchronous, so the result is wrapped in an already completed task.
        return Task.FromResult(new PrdOperReportDeskScanEmpOutput
        {
            IsEmp = isEmp,
            Employee = empInfo,
        });
    }

    /// <summary>
    /// 判断原料SN是否存在
    /// </summary>
    /// <param name="scanCode"></param>
    /// <returns></returns>
    [HttpGet("checkRawMaterialBarcode")]
    public async Task<bool> CheckRawMaterialBarcode(string scanCode)
    {
        // A null, empty or whitespace scan returns false without touching the database.
        if (string.IsNullOrWhiteSpace(scanCode))
        {
            return false;
        }

        // Only surrounding whitespace is trimmed; the stored barcode must otherwise equal the scan
        // exactly.
        return await _miRep.Change<BdBarcode>().AsQueryable().AnyAsync(u => u.Barcode == scanCode.Trim());
    }

    /// <summary>
    /// Turns a scan into an order and its full step list: it parses the code into a bill number and
    /// step number, checks any dispatch with that bill number, and lets a matching product SN
    /// replace both values. It then loads the order with its entries and builds one row per step,
    /// with the quantity that step can still run.
    /// </summary>
    public async Task<PrdOperReportDeskMiOperInfo> QueryOperList(string scanCode)
    {
        (var billNo, var operNo) = PrdOperProcess.ScanCodeParsing(scanCode);

        // The parsed bill number may be a dispatch number; when no dispatch matches, the code is
        // treated as an order number or an SN.
        var dispatch = await _miRep.Change<PrdDispatch>().GetFirstAsync(u => u.BillNo == billNo);
        // A found dispatch must be confirmed and either resource-assigned or material-issued; any
        // other combination is rejected with its bill number.
        if (dispatch != null && (dispatch.DocumentStatus != DocumentStatus.已确认 || (dispatch.DispatchStatus != PrdDispatchStatus.资源已指定 && dispatch.DispatchStatus != PrdDispatchStatus.已投料)))
        {
            throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1001, dispatch.BillNo);
        }

        PrdMiEntry curMiEntry = null;

        // Looks for a product SN created from a production order; its recorded report entry is
        // checked for an emergency stop before anything else.
        var barcode = await _miRep.Change<BdBarcode>().GetFirstAsync(u => u.Barcode == billNo && u.SrcBillKey == "PrdMi");
        if (barcode != null && barcode.OperReportMiEntryId != null)
        {
            curMiEntry = await _miRep.Change<PrdMiEntry>().GetFirstAsync(u => u.EntryId == barcode.OperReportMiEntryId.Value);

            if (curMiEntry?.IsEmergencyStop ?? false)
            {
                throw Oops.Bah("本工序已急停，不允许报工");
            }
        }
        // An SN overrides the parsed values with its source order and current step; a null step
        // number becomes 0, which means no step filter below.
        if (barcode != null)
        {
            billNo = barcode.SrcBillNo;
            operNo = barcode.CurOperNo.GetValueOrDefault();
        }

        // With a dispatch, the order is found by the dispatch's order id; without one, by bill
        // number or `EsBillNo`. `IncludeNavCol` loads `Entries` and each entry's `Oper`, which the
        // step list needs.
        var mi = await _miRep.AsQueryable()
            .IncludeNavCol()
            .WhereIF(dispatch != null, u => u.Id == dispatch.MiId)
            .WhereIF(dispatch == null, u => u.BillNo == billNo || u.EsBillNo == billNo)
            .FirstAsync();
        // Reached when neither route finds an order; the error carries the bill number actually
        // searched, which is the SN's source number if an SN was scanned.
        if (mi == null)
        {
            throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1000, billNo);
        }

        // Stays 0 unless there is no dispatch and a step number is known; the result then falls
        // back to the dispatch's step.
        long curOperId = 0;
        if (dispatch == null && operNo > 0)
        {
            // Entries carry their order's `Id`, so this picks the order's entry with the requested
            // step number.
            var miEntry = await _miRep.Change<PrdMiEntry>().GetFirstAsync(u => u.Id == mi.Id && u.OperNo == operNo);
            if (miEntry == null)
            {
                throw Oops.Bah(PrdErrorCode.PrdOperReportDesk1002, billNo, operNo);
            }

            // An entry already taken from the SN's report entry id wins over the one found by step
            // number.
            if (curMiEntry == null)
            {
                curMiEntry = miEntry;
            }
            curOperId = miEntry.OperId;
        }
        // Only SN scans with a known step must be on a binding step; a null entry counts as not
        // binding and is rejected.
        if (barcode != null && operNo > 0)
        {
            ValidateBindMaterialBarcodeOperFunction(curMiEntry?.IsBindRawMaterialBarcode);
        }

        // Read once and passed to every row's executable-quantity calculation.
        var sysNextSetting = await _configService.GetConfigValueByCode<bool>("prd_oper_repor_next_setting");
        // 获取上道工序信息
        return new PrdOperReportDeskMiOperInfo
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
                // Steps are ordered by their position in `Entries`; the first has no previous
                // entry, so it is never gated.
                var prevMiEntry = index > 0 ? mi.Entries[index - 1] : null;
                // Quantities are copied as stored; only `CanExecQty` is derived.
                var item = new PrdOperReportDeskOper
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
                    OperStatus = entry.OperStatus,
                };
                return item;
            }).ToList()
        };
    }

    /// <summary>
    /// Returns dispatched minus finished, capped by the previous step's qualified quantity when
    /// gating is on. Example: dispatched 100, finished 30, previous qualified 60 gives min(60, 100)
    /// − 30 = 30 when gated and 70 when not. The result is not clamped at zero.
    /// </summary>
    private decimal GetMiEntryCanExecQty(PrdMiEntry prevMiEntry, PrdMiEntry curMiEntry, bool sysNextSetting)
    {
        // Gating applies if either the global setting or the entry's own flag is set.
        var enablePreOperStart = sysNextSetting || curMiEntry.IsPreOperStartCheck;
        if (prevMiEntry == null)
        {
            return curMiEntry.DispatchQty - curMiEntry.FinishQty;
        }

        return enablePreOperStart ? Math.Min(prevMiEntry.QualifiedQty, curMiEntry.DispatchQty) - curMiEntry.FinishQty : curMiEntry.DispatchQty - curMiEntry.FinishQty;
    }

    /// <summary>
    /// A null flag is treated like false, so a step with no entry or no binding flag throws the
    /// mismatch error.
    /// </summary>
    private static void ValidateBindMaterialBarcodeOperFunction(bool? isBindRawMaterialBarcode)
    {
        if (!isBindRawMaterialBarcode.GetValueOrDefault())
        {
            throw Oops.Bah("当前工序与报工功能不匹配");
        }
    }

    /// <summary>
    /// 根据SN(成品条码)查询SN所属派工单的完成情况
    /// </summary>
    /// <param name="scanCode">成品条码</param>
    /// <returns>派工单完成情况</returns>
    [HttpGet("queryFinishBySn")]
    public async Task<PrdBindMaterialBarcodeDispatchInfo> QueryFinishBySn(string scanCode)
    {
        // Matches the scan exactly, with no trimming, and only against SNs created from a
        // production order; only the columns needed below are read.
        var barcode = await _miRep.Change<BdBarcode>().AsQueryable()
            .Where(u => u.Barcode == scanCode && u.SrcBillKey == "PrdMi")
            .Select(u => new
            {
                u.Id,
                u.Barcode,
                u.Qty,
                u.SrcBillId,
                u.SrcBillNo,
                u.CurOperId,
                u.CurOperNo,
                u.OperReportMiEntryId,
            })
            .FirstAsync();
        if (barcode == null)
        {
            throw Oops.Bah("未找到SN条码信息");
        }

        // The order is matched by the SN's source id or source bill number; the left join leaves
        // the material fields null when no material exists.
        var miInfo = await _miRep.AsQueryable()
            .LeftJoin<BdMaterial>((m, mat) => m.MaterialId == mat.Id)
            .Where((m, mat) => m.Id == barcode.SrcBillId || m.BillNo == barcode.SrcBillNo)
            .Select((m, mat) => new
            {
                m.Id,
                m.BillNo,
                m.EsBillNo,
                m.OrderBillNo,
                m.MaterialId,
                MaterialNumber = mat.Number,
                MaterialName = mat.Name,
                MaterialSpecification = mat.Specification,
            })
            .FirstAsync();
        if (miInfo == null)
        {
            throw Oops.Bah("未找到SN对应的生产制令单");
        }

        // Picks the SN's step in order of preference: its report entry id, then its current step
        // id, then its step number. If all three are null, none of the filters apply and the query
        // returns whichever of the order's entries comes back first.
        var row = await _miRep.Change<PrdMiEntry>().AsQueryable()
            .LeftJoin<EngOper>((me, o) => me.OperId == o.Id)
            .Where((me, o) => me.Id == miInfo.Id)
            .WhereIF(barcode.OperReportMiEntryId != null, (me, o) => me.EntryId == barcode.OperReportMiEntryId.Value)
            .WhereIF(barcode.OperReportMiEntryId == null && barcode.CurOperId != null, (me, o) => me.OperId == barcode.CurOperId.Value)
            .WhereIF(barcode.OperReportMiEntryId == null && barcode.CurOperId == null && barcode.CurOperNo != null, (me, o) => me.OperNo == barcode.CurOperNo.Value)
            .Select((me, o) => new
            {
                me.EntryId,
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
                me.IsCheckPassStation,
                me.IsBindRawMaterialBarcode,
            })
            .FirstAsync();
        if (row == null)
        {
            throw Oops.Bah("未找到SN当前工序信息");
        }

        // The checks run in order: emergency stop, binding step, first-inspection result, then the
        // optional BOM check. The first failure stops the request.
        if (row.IsEmergencyStop)
        {
            throw Oops.Bah("本工序已急停，不允许报工");
        }

        ValidateBindMaterialBarcodeOperFunction(row.IsBindRawMaterialBarcode);

        // First inspection blocks only steps that require it; those steps pass only with an OK
        // result.
        if (row.IsFirstInspect && row.FirstInspectResult != QmInspectResult.OK)
        {
            throw Oops.Bah("本工序首检未完成或检验结果不合格，不允许报工");
        }

        // When the `prd_bom_validate` setting is true, the order must have a verification record
        // marked as verified; a missing record counts as unverified.
        var validateBomResult = await App.GetRequiredService<Admin.NET.Core.Service.SysConfigService>().GetConfigValueByCode<bool>("prd_bom_validate");
        if (validateBomResult)
        {
            var bomVerification = await _miRep.Change<PrdBomVerification>().GetFirstAsync(f => f.PrdMiId == miInfo.Id);
            if (bomVerification is null || bomVerification.IsVerified == false)
            {
                throw Oops.Bah("制令单没有通过物料核对校验");
            }
        }

        // Finds the newest start-work record (highest id) for this SN that is not yet linked to a
        // report. The joins are left joins, so dispatch, employee and equipment may each be
        // missing.
        var opInfo = await _miRep.Change<PrdOperStartWorkBarcode>().AsQueryable()
            .InnerJoin<PrdOperStartWork>((b, s) => b.StartWorkId == s.Id)
            .LeftJoin<PrdDispatch>((b, s, d) => s.DispatchId == d.Id)
            .LeftJoin<BdEmployee>((b, s, d, emp) => s.OperEmpId == emp.Id)
            .LeftJoin<EngEquipment>((b, s, d, emp, eq) => s.EquipmentId == eq.Id)
            .Where((b, s, d, emp, eq) => b.BarcodeId == barcode.Id && s.OperReportId == null)
            .OrderBy((b, s, d, emp, eq) => s.Id, OrderByType.Desc)
            .Select((b, s, d, emp, eq) => new
            {
                s.Id,
                s.DispatchId,
                DispatchBillNo = d.BillNo,
                s.StartTime,
                s.OperEmpId,
                OperEmpNumber = emp.Number,
                OperEmpName = emp.Name,
                s.EquipmentId,
                EquipmentNumber = eq.Number,
                EquipmentName = eq.Name,
            })
            .FirstAsync();

        // Clamped at zero: an operation quantity of 50 with 55 finished gives 0 rather than −5.
        var canExecQty = Math.Max(row.OperQty - row.FinishQty, 0);
        // Builds a report form pre-filled with the SN's whole quantity as qualified. Without a
        // start-work record the dispatch id is 0 and the employee, equipment and start time are
        // null.
        return new PrdBindMaterialBarcodeDispatchInfo
        {
            DispatchId = opInfo?.DispatchId ?? 0,
            DispatchBillNo = opInfo?.DispatchBillNo,
            MiEntryId = row.EntryId,
            MiId = miInfo.Id,
            MiBillNo = miInfo.BillNo,
            MiEsBillNo = miInfo.EsBillNo,
            OperEmp = opInfo?.OperEmpId == null ? null : new BdEmployee
            {
                Id = opInfo.OperEmpId.Value,
                Number = opInfo.OperEmpNumber,
                Name = opInfo.OperEmpName,
            },
            Equipment = opInfo?.EquipmentId == null ? null : new EngEquipment
            {
                Id = opInfo.EquipmentId.Value,
                Number = opInfo.EquipmentNumber,
                Name = opInfo.EquipmentName,
            },
            StartTime = opInfo?.StartTime,
            OperQty = row.OperQty,
            FinishQty = row.FinishQty,
            CanExecQty = canExecQty,
            QualifiedQty = barcode.Qty,
            UnQualifiedQty = 0,
            DefectReasons = new List<QmDefectReason>(),
            EquipmentTime = 0,
            IsLastReport = false,
            IsReleaseEquipment = false,
            OrderBillNo = miInfo.OrderBillNo,
            MaterialId = miInfo.MaterialId,
            MaterialNumber = miInfo.MaterialNumber,
            MaterialName = miInfo.MaterialName,
            MaterialSpecification = miInfo.MaterialSpecification,
            OperId = row.OperId,
            OperNo = row.OperNo,
            OperNumber = row.OperNumber,
            OperName = row.OperName,
            IsOutSrc = row.IsOutSrc,
            Memo = null,
            OperStartWorkId = opInfo?.Id,
            BarcodeId = barcode.Id,
            Barcode = barcode.Barcode,
            BarcodeQty = barcode.Qty,
            IsCheckPassStation = row.IsCheckPassStation,
            IsBindRawMaterialBarcode = row.IsBindRawMaterialBarcode,
            OkNg = null,
        };
    }

    /// <summary>
    /// 使用开工记录补充派工信息
    /// </summary>
    /// <returns></returns>
    private async Task FillDispatchOtherInfoWithStartWork(List<PrdBindMaterialBarcodeDispatchInfo> items)
    {
        // Loads all referenced start-work records in one query with their navigations and copies
        // employee and start time onto each matching item. Equipment is copied only when the
        // record has one; items without a matching record are left unchanged.
        var operStartWorkIds = items.Select(u => u.OperStartWorkId).ToList();
        var operStartWorks = await _miRep.Change<PrdOperStartWork>()
            .AsQueryable()
            .IncludeNavCol()
            .Where(t1 => operStartWorkIds.Contains(t1.Id))
            .ToListAsync();
        foreach (var item in items)
        {
            var operStartWork = operStartWorks.FirstOrDefault(u => u.Id == item.OperStartWorkId);
            if (operStartWork != null)
            {
                item.Equipment = operStartWork.Equipment != null ? operStartWork.Equipment : item.Equipment;
                item.OperEmp = operStartWork.OperEmp;
                item.StartTime = operStartWork.StartTime;
            }
        }
    }

    /// <summary>
    /// 完工
    /// </summary>
    /// <param name="input">完工参数</param>
    /// <returns>完工结果</returns>
    [HttpPost("finishWork")]
    public async Task<string> FinishWork(PrdBindMaterialBarcodeFinishWorkInput input)
    {
        // 验证数量合法性
        var blankOkNgInfos = new HashSet<PrdBindMaterialBarcodeFinishWorkInfo>();
        // The first pass validates every row before any database work, so a bad row rejects the
        // whole request.
        for (int i = 0; i < input.FinishWorkInfos.Count; i++)
        {
            var finishWorkInfo = input.FinishWorkInfos[i];
            // Blank rows are noted before normalization fills in "OK", so the second loop can
            // still tell which ones were really left blank.
            if (string.IsNullOrWhiteSpace(finishWorkInfo.OkNg))
            {
                blankOkNgInfos.Add(finishWorkInfo);
            }
            // After normalization an OK row has no unqualified quantity, so only NG rows can need
            // defect reasons. Example: OK/NG "ng" with quantities 3/2 becomes 0/5 and is marked
            // for repair.
            NormalizeInspectPassFinishWorkInfo(finishWorkInfo, i + 1);
            var hasUnQualifiedQty = finishWorkInfo.UnQualifiedQty > 0;

            // 如果有不合格数量，必须提供不良原因
            if (hasUnQualifiedQty && (finishWorkInfo.DefectReasons == null || finishWorkInfo.DefectReasons.Count == 0))
            {
                throw Oops.Bah($"行[{i + 1}]存在不合格数量, 不良原因必填");
            }
        }

        // The employee is checked only after all rows pass, and is then stamped on every row.
        if (input.ReportEmpId <= 0)
        {
            throw Oops.Bah("请选择汇报员工");
        }

        // All writes below share this context; any exception skips `Commit` and goes straight to
        // the `Dispose` in `finally`.
        var uow = _miRep.RootContext.CreateContext(_miRep.Context.Ado.IsNoTran());
        try
        {
            // Resolved once here and used after the loop to audit every report the rows touched.
            var operReportService = _serviceProvider.GetService<PrdOperReportService>();
            var pendingAuditIds = new List<long>();
            foreach (var item in input.FinishWorkInfos)
            {
                // 设置汇报员工
                item.ReportEmpId = input.ReportEmpId;
                item.FuncKey = "prdInspectPass";
                PrdOperProcess process;

                // A row with a dispatch resolves its process from the dispatch; a row without one
                // needs both the order id and the entry id.
                if (item.DispatchId > 0)
                {
                    process = PrdOperProcess.ProjGetOperProcess(_serviceProvider, item.DispatchId);
                }
                else
                {
                    if (item.MiId == 0 || item.MiEntryId == 0)
                    {
                        throw Oops.Bah("无派工完工时制令单Id与制令单分录Id不能为空");
                    }
                    process = PrdOperProcess.ProjGetOperProcessByMiEntry(_serviceProvider, item.MiId, item.MiEntryId);
                }

                // A pass/fail station rejects a row whose OK/NG was originally blank, even though
                // normalization has since set it to "OK".
                if (process.CurrentEntry.MiEntry.IsCheckPassStation == true && blankOkNgInfos.Contains(item))
                {
                    throw Oops.Bah($"工序[{process.CurrentEntry.MiEntry.Oper?.Name ?? process.CurrentEntry.MiEntry.OperNo.ToString()}]要求录入OK/NG");
                }

                // Stations that do not check pass/fail are always recorded as OK, with the row's
                // whole quantity qualified, and not for repair.
                if (process.CurrentEntry.MiEntry.IsCheckPassStation != true)
                {
                    item.OkNg = "OK";
                    item.IsRepair = false;
                    // Example: an NG row normalized to 0 qualified and 5 unqualified becomes 5
                    // qualified and 0 unqualified here.
                    item.QualifiedQty += item.UnQualifiedQty;
                    item.UnQualifiedQty = 0;
                }

                // On a binding step the raw SNs are trimmed, blanks dropped and duplicates removed
                // ignoring case, keeping the first spelling. Example: "A1", " a1 ", "" and "B2"
                // reduce to "A1" and "B2", so `BindQty` must be exactly 2.
                if (process.CurrentEntry.MiEntry.IsBindRawMaterialBarcode == true)
                {
                    var rawMaterialBarcodes = (item.RawMaterialBarcodes ?? new List<string>())
                        .Where(x => !string.IsNullOrWhiteSpace(x))
                        .Select(x => x.Trim())
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToList();

                    if (item.BindQty == null || item.BindQty <= 0)
                    {
                        throw Oops.Bah($"工序[{process.CurrentEntry.MiEntry.Oper?.Name ?? process.CurrentEntry.MiEntry.OperNo.ToString()}]要求录入绑定数量");
                    }
                    if (rawMaterialBarcodes.Count == 0)
                    {
                        throw Oops.Bah($"工序[{process.CurrentEntry.MiEntry.Oper?.Name ?? process.CurrentEntry.MiEntry.OperNo.ToString()}]要求扫描原料SN");
                    }
                    if (rawMaterialBarcodes.Count != item.BindQty.Value)
                    {
                        throw Oops.Bah($"工序[{process.CurrentEntry.MiEntry.Oper?.Name ?? process.CurrentEntry.MiEntry.OperNo.ToString()}]原料SN个数必须等于绑定数量");
                    }

                    // The cleaned list replaces the input so the binding records are built from
                    // it.
                    item.RawMaterialBarcodes = rawMaterialBarcodes;
                }

                var curMiId = process.CurrentMi.Id;
                var curMiEntryId = process.CurrentEntry.MiEntry.EntryId;
                var curDispatchId = process.CurrentDispatch?.Id ?? 0;
                // The product SN comes from the row's own id or its first barcode detail; when
                // neither exists, no binding records are built.
                var productBarcodeId = item.BarcodeId ?? item.BarcodeDetails.FirstOrDefault()?.BarcodeId;
                // Records are built before the report exists; their report id is set when they are
                // saved.
                var rawMaterialBarcodeRecords = await BuildRawMaterialBarcodeRecordsAsync(item, curMiId, curMiEntryId, curDispatchId, productBarcodeId);
                // Rows from the same employee for the same order, entry and dispatch (0 when none)
                // are merged into one existing draft report rather than creating a new one.
                var existingReport = await _miRep.Change<PrdOperReport>().AsQueryable()
                    .Where(r => r.ReportEmpId == input.ReportEmpId
                        && r.MiId == curMiId
                        && r.MiEntryId == curMiEntryId
                        && r.DispatchId == curDispatchId
                        && r.DocumentStatus == DocumentStatus.草稿)
                    .FirstAsync();
                long reportId;
                if (existingReport != null)
                {
                    // Example: a draft at 10/0 with a row of 5/0 and a work time of 2 becomes
                    // 15/0, its finished quantity 15, and its actual time grows by 10.
                    existingReport.QualifiedQty += item.QualifiedQty;
                    var workTime = process.CurrentEntry.MiEntry.WorkTime;
                    existingReport.UnQualifiedQty += item.UnQualifiedQty;
                    existingReport.FinishQty = existingReport.QualifiedQty + existingReport.UnQualifiedQty;
                    existingReport.ActualTime += (item.QualifiedQty + item.UnQualifiedQty) * workTime;

                    // 合并不良原因
                    var itemDefectReasons = item.GetDefectReasonsToString();
                    if (!string.IsNullOrEmpty(itemDefectReasons))
                    {
                        existingReport.DefectReasons = string.IsNullOrEmpty(existingReport.DefectReasons)
                            ? itemDefectReasons
                            : existingReport.DefectReasons + "," + itemDefectReasons;
                    }

                    await _miRep.Change<PrdOperReport>().UpdateAsync(existingReport);
                    reportId = existingReport.Id;

                    // Each detail is processed against the merged draft; a single SN id with no
                    // details is turned into one detail just below.
                    foreach (var detail in item.BarcodeDetails)
                    {
                        await process.ProcessProjFinishWorkBarcodeLineAsync(existingReport, detail, item.FuncKey);
                    }

                    // 处理条码明细：如果前端传入了 BarcodeId，聚合为一条条码明细
                    if (item.BarcodeDetails.Count == 0 && item.BarcodeId != null)
                    {
                        var barcodeDetail = new PrdOperReportDeskBarcodeDetail
                        {
                            BarcodeId = item.BarcodeId!.Value,
                            QualifiedQty = item.QualifiedQty,
                            UnQualifiedQty = item.UnQualifiedQty,
                            IsFinished = item.OkNg != "NG",
                            OkNg = item.OkNg,
                            IsRepair = item.IsRepair
                        };
                        await process.ProcessProjFinishWorkBarcodeLineAsync(existingReport, barcodeDetail, item.FuncKey);
                    }

                    // Bindings are saved only after the report's barcode lines are processed,
                    // using the draft's id.
                    await SaveRawMaterialBarcodeRecordsAsync(reportId, rawMaterialBarcodeRecords);
                }
                else
                {
                    // 处理条码明细：将单个 BarcodeId 放入列表
                    if (item.BarcodeDetails.Count == 0 && item.BarcodeId != null)
                    {
                        // A lone SN id is wrapped as one detail with the row's quantities, marked
                        // finished unless NG.
                        item.BarcodeDetails = new List<PrdOperReportDeskBarcodeDetail>
                        {
                            new PrdOperReportDeskBarcodeDetail
                            {
                                BarcodeId = item.BarcodeId!.Value,
                                QualifiedQty = item.QualifiedQty,
                                UnQualifiedQty = item.UnQualifiedQty,
                                IsFinished = item.OkNg != "NG",
                                OkNg = item.OkNg,
                                IsRepair = item.IsRepair
                            }
                        };
                        item.BarcodeId = null; // 清除避免 ProjFinishWork 内部再次处理
                    }
                    // 直接提交，不进行任何合并逻辑
                    reportId = await process.ProjFinishWork(item, false);
                    await SaveRawMaterialBarcodeRecordsAsync(reportId, rawMaterialBarcodeRecords);
                }

                // Several rows can merge into the same draft, so each report id is audited once.
                if (!pendingAuditIds.Contains(reportId))
                {
                    pendingAuditIds.Add(reportId);
                }
            }

            if (pendingAuditIds.Count > 0)
            {
                // Reports are audited together; the first failed result throws its message, which
                // leaves `Commit` unreached.
                var auditResults = await operReportService.AuditAsync(new IdsInput { Ids = pendingAuditIds });
                foreach (var auditResult in auditResults)
                {
                    if (!auditResult.IsSuccess)
                    {
                        throw Oops.Bah(auditResult.Message);
                    }
                }
            }

            uow.Commit();
            return "完工成功";
        }
        finally
        {
            uow?.Dispose();
        }
    }

    /// <summary>
    /// Builds unsaved binding rows that pair each raw SN with the product SN, numbered in input
    /// order. It returns an empty list when there is no product SN or no raw SN.
    /// </summary>
    private async Task<List<PrdBindMaterialBarcodeRecord>> BuildRawMaterialBarcodeRecordsAsync(
        PrdBindMaterialBarcodeFinishWorkInfo item,
        long miId,
        long miEntryId,
        long dispatchId,
        long? productBarcodeId)
    {
        if (productBarcodeId == null || productBarcodeId <= 0)
        {
            return new List<PrdBindMaterialBarcodeRecord>();
        }

        var rawMaterialBarcodes = item.RawMaterialBarcodes ?? new List<string>();
        if (rawMaterialBarcodes.Count == 0)
        {
            return new List<PrdBindMaterialBarcodeRecord>();
        }

        // The product SN's text is added to the raw SNs so a single query fetches the ids of all
        // of them.
        var finishedBarcode = await GetFinishedBarcodeAsync(productBarcodeId.Value);
        var allBarcodeIds = rawMaterialBarcodes
            .Append(finishedBarcode)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        var barcodes = await _miRep.Change<BdBarcode>().AsQueryable()
            .Where(x => allBarcodeIds.Contains(x.Barcode))
            .Select(x => new
            {
                x.Id,
                x.Barcode,
            })
            .ToListAsync();

        // The product SN is picked from the results by its id.
        var finishedBarcodeInfo = barcodes.FirstOrDefault(x => x.Id == productBarcodeId.Value);
        if (finishedBarcodeInfo == null)
        {
            throw Oops.Bah("未找到成品条码信息");
        }

        var records = new List<PrdBindMaterialBarcodeRecord>();
        for (var i = 0; i < rawMaterialBarcodes.Count; i++)
        {
            var rawBarcode = rawMaterialBarcodes[i];
            // Raw SNs are matched to the fetched rows by exact string, and any raw SN not found
            // rejects the row.
            var barcodeInfo = barcodes.FirstOrDefault(x => x.Barcode == rawBarcode);
            if (barcodeInfo == null)
            {
                throw Oops.Bah($"原料SN[{rawBarcode}]不存在");
            }

            // `DispatchId` is null when there is no dispatch, and `BindQty` falls back to the
            // number of raw SNs.
            records.Add(new PrdBindMaterialBarcodeRecord
            {
                OperReportId = 0,
                DispatchId = dispatchId > 0 ? dispatchId : null,
                MiId = miId,
                MiEntryId = miEntryId,
                FinishedBarcodeId = finishedBarcodeInfo.Id,
                FinishedBarcode = finishedBarcodeInfo.Barcode,
                RawMaterialBarcodeId = barcodeInfo.Id,
                RawMaterialBarcode = barcodeInfo.Barcode,
                BindQty = item.BindQty ?? rawMaterialBarcodes.Count,
                RowNo = i + 1,
            });
        }

        return records;
    }

    /// <summary>
    /// Returns the stored text of an SN by its id and throws when no barcode has that id.
    /// </summary>
    private async Task<string> GetFinishedBarcodeAsync(long barcodeId)
    {
        var barcode = await _miRep.Change<BdBarcode>().GetFirstAsync(x => x.Id == barcodeId);
        if (barcode == null)
        {
            throw Oops.Bah("未找到成品条码信息");
        }

        return barcode.Barcode;
    }

    /// <summary>
    /// Completes and inserts binding rows: it loads the report with its employee and the order of
    /// the first record, which is the same order for every record built in one call. It then fills
    /// report, order and material display fields before one batch insert. An empty list returns
    /// without querying.
    /// </summary>
    private async Task SaveRawMaterialBarcodeRecordsAsync(long operReportId, List<PrdBindMaterialBarcodeRecord> records)
    {
        if (records.Count == 0)
        {
            return;
        }

        var operReport = await _miRep.Change<PrdOperReport>().AsQueryable()
            .Includes(x => x.ReportEmp)
            .FirstAsync(x => x.Id == operReportId);
        if (operReport == null)
        {
            throw Oops.Bah("未找到工序汇报单");
        }

        var mi = await _miRep.Change<PrdMi>().AsQueryable()
            .Includes(x => x.Material)
            .FirstAsync(x => x.Id == records[0].MiId);
        if (mi == null)
        {
            throw Oops.Bah("未找到制令单");
        }

        // Product and raw SN ids are collected separately so each group's material names come from
        // its own query.
        var finishedBarcodeIds = records.Select(x => x.FinishedBarcodeId).Distinct().ToList();
        var rawBarcodeIds = records.Select(x => x.RawMaterialBarcodeId).Distinct().ToList();
        var barcodes = await _miRep.Change<BdBarcode>().AsQueryable()
            .LeftJoin<BdMaterial>((barcode, material) => barcode.MaterialId == material.Id)
            .Where((barcode, material) => finishedBarcodeIds.Contains(barcode.Id))
            .Select((barcode, material) => new
            {
                barcode.Id,
                MaterialNumber = material.Number,
                MaterialName = material.Name,
            })
            .ToListAsync();
        var barcodeMap = barcodes.ToDictionary(x => x.Id, x => new { x.MaterialNumber, x.MaterialName });

        var rawBarcodes = await _miRep.Change<BdBarcode>().AsQueryable()
            .LeftJoin<BdMaterial>((barcode, material) => barcode.MaterialId == material.Id)
            .Where((barcode, material) => rawBarcodeIds.Contains(barcode.Id))
            .Select((barcode, material) => new
            {
                barcode.Id,
                MaterialNumber = material.Number,
                MaterialName = material.Name,
            })
            .ToListAsync();
        var rawBarcodeMap = rawBarcodes.ToDictionary(x => x.Id, x => new { x.MaterialNumber, x.MaterialName });

        foreach (var record in records)
        {
            record.OperReportId = operReportId;
            record.OperReportBillNo = operReport.BillNo;
            record.MiBillNo = mi.BillNo;
            record.EsBillNo = mi.EsBillNo;
            record.OrderBillNo = mi.OrderBillNo;
            // An SN without a fetched row leaves that record's material fields unset.
            if (barcodeMap.TryGetValue(record.FinishedBarcodeId, out var barcodeInfo))
            {
                record.MaterialNumber = barcodeInfo.MaterialNumber;
                record.MaterialName = barcodeInfo.MaterialName;
            }
            if (rawBarcodeMap.TryGetValue(record.RawMaterialBarcodeId, out var rawBarcodeInfo))
            {
                record.RawMaterialNumber = rawBarcodeInfo.MaterialNumber;
                record.RawMaterialName = rawBarcodeInfo.MaterialName;
            }
            // The employee name and finish time are taken from the saved report, so merged and new
            // reports are handled alike.
            record.ReportEmpName = operReport.ReportEmp?.Name;
            record.FinishTime = operReport.FinishTime;
        }

        await _bindMaterialBarcodeRecordRep.InsertRangeAsync(records);
    }

    /// <summary>
    /// Forces a row into one of two shapes: OK means all quantity qualified and no repair; NG means
    /// all quantity unqualified and repair. Blank becomes OK and other text is upper-cased after
    /// trimming.
    /// </summary>
    private static void NormalizeInspectPassFinishWorkInfo(PrdBindMaterialBarcodeFinishWorkInfo info, int rowNo)
    {
        info.OkNg = string.IsNullOrWhiteSpace(info.OkNg)
            ? "OK"
            : info.OkNg.Trim().ToUpperInvariant();

        // The total is taken before reassignment. Example: 3 qualified and 2 unqualified on an NG
        // row becomes 0 and 5.
        var totalQty = info.QualifiedQty + info.UnQualifiedQty;
        if (info.OkNg != "OK" && info.OkNg != "NG")
        {
            throw Oops.Bah($"行[{rowNo}]的OK/NG只能填写OK或NG");
        }

        // Zero or negative totals are rejected for both OK and NG rows.
        if (totalQty <= 0)
        {
            throw Oops.Bah($"行[{rowNo}]的数量必须大于0");
        }
        if (info.OkNg == "OK")
        {
            info.QualifiedQty = totalQty;
            info.UnQualifiedQty = 0;
            info.IsRepair = false;
            return;
        }

        info.QualifiedQty = 0;
        info.UnQualifiedQty = totalQty;
        info.IsRepair = true;
    }

    /// <summary>
    /// 开工
    /// </summary>
    /// <param name="input">开工参数</param>
    /// <returns>开工结果</returns>
    [HttpPost("startWork")]
    public async Task<string> StartWork(PrdOperReportDeskStartWorkInput input)
    {
        // 手动事务管理
        var uow = _miRep.RootContext.CreateContext(_miRep.Context.Ado.IsNoTran());
        // Each start entry resolves the process from its dispatch and starts it with the shared
        // start time; the first failure stops the rest and `Commit` is never reached.
        try
        {
            foreach (var workInfo in input.StartWorkInfos)
            {
                // 通过派工单Id 获取对应的工序
                var process = PrdOperProcess.GetOperProcess(_serviceProvider, workInfo.DispatchId);
                await process.StartWork(new PrdOperProcessStartWorkInfo
                {
                    OperEmpId = workInfo.OperEmpId,
                    EquipmentId = workInfo.EquipmentId,
                    StartTime = input.StartTime,
                    CutterIds = workInfo.CutterIds,
                    BarcodeId = workInfo.BarcodeId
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
