/*
 * Receives machine test results over two anonymous HTTP endpoints and records them against
 * barcodes. The machineInterface route checks the serial number, the OK/NG result, the access
 * token, the barcode's current order entry, its operation and the bound equipment, in that order.
 * It then posts an operation report through PrdOperProcess, and for NG it also creates and audits
 * an inspection and refreshes the order status, all inside one unit of work. The machineInterface1
 * route only checks that the barcode exists and inserts a PrdCellBindRecord. Both routes build a
 * log row before doing any work and save it in a finally block with the code, elapsed time and
 * error, returning the bare code string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application.ExternalSystem
{
    /// <summary>
    /// 外部系统-生产机台接口服务
    /// </summary>
    [ApiDescriptionSettings("外部接口", Name = "ProductionMachineInterface", Order = 102)]
    [AllowAnonymous]
    [Route("api/v1/production")]
    public class ExternalProductionMachineInterfaceService : IDynamicApiController, ITransient
    {
        /// <summary>
        /// Fallback reporting user id. ResolveReportUserId returns it whenever UserManager gives no
        /// positive user id, which is what happens on these anonymous routes.
        /// </summary>
        private const long DefaultInterfaceReportUserId = 1300000000101;

        /// <summary>
        /// Resolves PrdOperProcess, PrdMiService and QmInspectService at the point of use instead
        /// of taking them through constructor injection.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Besides barcode queries, this repository supplies the root context for the unit of work
        /// and, through Change, the QmDefectReason query.
        /// </summary>
        private readonly SqlSugarRepository<BdBarcode> _barcodeRep;
        /// <summary>
        /// Also reused through Change for the EngOper and PrdMi queries, so those queries share its
        /// database context.
        /// </summary>
        private readonly SqlSugarRepository<PrdMiEntry> _miEntryRep;
        private readonly SqlSugarRepository<PrdCellBindRecord> _cellBindRecordRep;
        private readonly SqlSugarRepository<SysProductionMachineInterfaceLog> _logRep;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly UserManager _userManager;

        public ExternalProductionMachineInterfaceService(IServiceProvider serviceProvider,
            SqlSugarRepository<BdBarcode> barcodeRep,
            SqlSugarRepository<PrdMiEntry> miEntryRep,
            SqlSugarRepository<PrdCellBindRecord> cellBindRecordRep,
            SqlSugarRepository<SysProductionMachineInterfaceLog> logRep,
            IHttpContextAccessor httpContextAccessor,
            UserManager userManager)
        {
            _serviceProvider = serviceProvider;
            _barcodeRep = barcodeRep;
            _miEntryRep = miEntryRep;
            _cellBindRecordRep = cellBindRecordRep;
            _logRep = logRep;
            _httpContextAccessor = httpContextAccessor;
            _userManager = userManager;
        }

        /// <summary>
        /// 机台接口回传
        /// </summary>
        /// <param name="accessToken">设备授权码Header字段access_token</param>
        /// <param name="requestFrom">软件来源Header字段request_from</param>
        /// <param name="input">机台测试结果</param>
        /// <returns>接口返回编码</returns>
        [HttpPost("machineInterface")]
        [NonUnify]
        public async Task<string> MachineInterface(
            [FromHeader(Name = "access_token")] string accessToken,
            [FromHeader(Name = "request_from")] string requestFrom,
            [FromBody] ProductionMachineInterfaceInput input)
        {
            // One start time feeds both the log's RequestTime and the elapsed time that
            // SaveLogAsync computes.
            var beginTime = DateTime.Now;
            // The log is built before validation, so a null body or a thrown exception still
            // produces a log row; BuildLog accepts a null input.
            var log = BuildLog(accessToken, requestFrom, input, beginTime);
            // An empty code means no response was produced, as when an exception escapes.
            // SaveLogAsync then stores a null ResponseCode and IsSuccess false.
            var responseCode = string.Empty;
            ProductionMachineInterfaceReason? responseReason = null;
            Exception requestException = null;

            try
            {
                // A failed validation carries only a code and a reason, and nothing is written to
                // the database on that path.
                var validateResult = await ValidateAndBuildContextAsync(accessToken, input);
                if (!validateResult.IsSuccess)
                {
                    responseReason = validateResult.ResponseReason;
                    // Assigning inside the return keeps responseCode set for the log written in
                    // the finally block.
                    return responseCode = validateResult.ResponseCode;
                }

                // Runs only after every check has passed, so the barcode, entry, equipment and
                // OK/NG value are all non-null here.
                await CreateOperReportAndApplyBarcodeResultAsync(validateResult.Barcode, validateResult.CurrentEntry,
                    validateResult.CurrentEquipment, validateResult.OkNg);
                responseReason = ProductionMachineInterfaceReason.Success;
                return responseCode = ProductionMachineInterfaceCode.M0001.ToString();
            }
            catch (Exception ex)
            {
                requestException = ex;
                // Keeps any reason that was already chosen and otherwise records UnexpectedError.
                // The bare throw rethrows with the original stack trace, and the finally block
                // still logs.
                responseReason ??= ProductionMachineInterfaceReason.UnexpectedError;
                throw;
            }
            finally
            {
                // Runs on success, on failed validation and on exceptions. SaveLogAsync swallows
                // its own errors, so logging cannot replace the returned code or the original
                // exception.
                await SaveLogAsync(log, beginTime, responseCode, requestException, responseReason);
            }
        }

        /// <summary>
        /// 电芯测试中转盘完成后，后置流程系统调用接口，用于回传条码绑定测试数据
        /// 绑定规则：sn 匹配到未删除 BdBarcode 时记录绑定；不更新条码现有状态位
        /// </summary>
        /// <param name="accessToken">设备授权码Header字段access_token（首版保留，暂不参与绑定规则）</param>
        /// <param name="requestFrom">软件来源Header字段request_from</param>
        /// <param name="input">机台测试结果</param>
        /// <returns>接口返回编码</returns>
        [HttpPost("machineInterface1")]
        [NonUnify]
        public async Task<string> MachineInterface1(
            [FromHeader(Name = "access_token")] string accessToken,
            [FromHeader(Name = "request_from")] string requestFrom,
            [FromBody] MachineInterface1Input input)
        {
            var beginTime = DateTime.Now;
            // Uses a separate builder so the log row carries the machineInterface1 name and this
            // route's input type.
            var log = BuildMachineInterface1Log(accessToken, requestFrom, input, beginTime);
            var responseCode = string.Empty;
            ProductionMachineInterfaceReason? responseReason = null;
            Exception requestException = null;

            try
            {
                // A null body or a blank sn is answered as barcode not found (M00203), the same as
                // on the other route.
                if (input == null || string.IsNullOrWhiteSpace(input.Sn))
                {
                    responseReason = ProductionMachineInterfaceReason.BarcodeNotFound;
                    return responseCode = ProductionMachineInterfaceCode.M00203.ToString();
                }

                // Trimming lets " ABC " match barcode "ABC", and the trimmed value is the one
                // stored in the bind record.
                var sn = input.Sn.Trim();

                // This is only an existence check that skips soft-deleted barcodes. No barcode row
                // is loaded or changed.
                var barcodeExists = await _barcodeRep.AsQueryable()
                    .AnyAsync(x => x.Barcode == sn && !x.IsDelete);
                if (!barcodeExists)
                {
                    responseReason = ProductionMachineInterfaceReason.BarcodeNotFound;
                    return responseCode = ProductionMachineInterfaceCode.M00203.ToString();
                }

                // Every accepted call inserts a new row with a fresh id, so posting the same sn
                // twice produces two bind records.
                var bindRecord = new PrdCellBindRecord
                {
                    Id = YitIdHelper.NextId(),
                    Sn = sn,
                    BatchCode = TrimToNull(input.Batchcode),
                    Result = input.Result?.Trim() ?? string.Empty,
                    Grade = input.Grade?.Trim() ?? string.Empty,
                    KValue = TrimToNull(input.KValue),
                    TestDate = TrimToNull(input.TestDate),
                    TestVoltage = TrimToNull(input.TestVoltage),
                    TestResistance = TrimToNull(input.TestResistance),
                    LFDate = TrimToNull(input.LFDate),
                    LFVoltage = TrimToNull(input.LFVoltage),
                    LFResistancee = TrimToNull(input.LFResistancee),
                    LFCapacitance = TrimToNull(input.LFCapacitance),
                    Description = TrimToNull(input.Description)
                };

                // A single insert with no explicit unit of work; if it throws, the catch block
                // records UnexpectedError.
                await _cellBindRecordRep.InsertAsync(bindRecord);

                responseReason = ProductionMachineInterfaceReason.Success;
                return responseCode = ProductionMachineInterfaceCode.M0001.ToString();
            }
            catch (Exception ex)
            {
                requestException = ex;
                responseReason ??= ProductionMachineInterfaceReason.UnexpectedError;
                throw;
            }
            finally
            {
                await SaveLogAsync(log, beginTime, responseCode, requestException, responseReason);
            }
        }

        /// <summary>
        /// 执行前置不依赖条码和工序的校验并构建上下文
        /// </summary>
        private async Task<MachineInterfaceValidateResult> ValidateAndBuildContextAsync(string accessToken,
            ProductionMachineInterfaceInput input)
        {
            // Checks run in a fixed order and the first failure wins. For example, an unknown
            // barcode with an invalid result returns M00203, not M00214.
            if (input == null || string.IsNullOrWhiteSpace(input.Sn))
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00203.ToString(),
                    ProductionMachineInterfaceReason.BarcodeNotFound);
            }

            // Sn is compared exactly as sent, with no trimming, and the first non-deleted barcode
            // that matches is used.
            var barcode = await _barcodeRep.AsQueryable()
                .Where(x => x.Barcode == input.Sn && !x.IsDelete)
                .FirstAsync();
            if (barcode == null)
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00203.ToString(),
                    ProductionMachineInterfaceReason.BarcodeNotFound);
            }

            // With a valid barcode, a result of "pass" and a blank token, this check passes and
            // the next one returns M00214 with EmptyAccessToken.
            var okNg = NormalizeResult(input.Result);
            if (okNg == null)
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00214.ToString(),
                    ProductionMachineInterfaceReason.InvalidResult);
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00214.ToString(),
                    ProductionMachineInterfaceReason.EmptyAccessToken);
            }

            // A missing entry and a missing operation both map to CurrentOperNotFound, so the log
            // cannot tell them apart.
            var currentEntry = await GetCurrentMiEntryAsync(barcode);
            if (currentEntry == null)
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00214.ToString(),
                    ProductionMachineInterfaceReason.CurrentOperNotFound);
            }

            var currentOper = await GetCurrentOperAsync(currentEntry);
            if (currentOper == null)
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00214.ToString(),
                    ProductionMachineInterfaceReason.CurrentOperNotFound);
            }

            // The token must belong to equipment bound to the barcode's current operation. A valid
            // token for a machine on another operation yields CurrentEquipmentMismatch.
            var currentEquipment = GetMatchedEquipmentFromOper(currentOper, accessToken);
            if (currentEquipment == null)
            {
                return MachineInterfaceValidateResult.Fail(ProductionMachineInterfaceCode.M00214.ToString(),
                    ProductionMachineInterfaceReason.CurrentEquipmentMismatch);
            }

            // CurrentOper is carried along for completeness; the success path reads the barcode,
            // entry, equipment and OkNg.
            return MachineInterfaceValidateResult.Success(barcode, currentEntry, currentOper, currentEquipment, okNg);
        }

        /// <summary>
        /// 校验并规范化OK/NG结果
        /// </summary>
        private static string NormalizeResult(string result)
        {
            // A null or whitespace result becomes null, which the caller turns into InvalidResult.
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            // Matching is case-insensitive after trimming: " pass " becomes "OK", "Fail" becomes
            // "NG", and "N/A" becomes null.
            return result.Trim().ToUpperInvariant() switch
            {
                "PASS" => "OK",
                "OK" => "OK",
                "FAIL" => "NG",
                "NG" => "NG",
                _ => null
            };
        }

        /// <summary>
        /// 查询当前条码对应的制令单工序
        /// </summary>
        private async Task<PrdMiEntry> GetCurrentMiEntryAsync(BdBarcode barcode)
        {
            // 优先使用最近一次工序上报结果中的当前工序
            if (barcode.OperReportMiEntryId.HasValue)
            {
                // OperReportMiEntryId takes priority and is matched on EntryId. If it is set but
                // no row matches, null is returned without trying the other routes.
                return await _miEntryRep.AsQueryable()
                    .FirstAsync(x => x.EntryId == barcode.OperReportMiEntryId.Value);
            }

            // Without a source order id, neither the CurOperId nor the CurOperNo lookup can run.
            if (!barcode.SrcBillId.HasValue)
            {
                return null;
            }

            // 以CurOper/CurOperNo定位当前制令工序
            if (barcode.CurOperId.HasValue)
            {
                // Here Id is the order header id and the row is chosen by operation. CurOperId is
                // preferred over CurOperNo when both are present.
                return await _miEntryRep.AsQueryable()
                    .FirstAsync(x => x.Id == barcode.SrcBillId.Value && x.OperId == barcode.CurOperId.Value);
            }

            if (barcode.CurOperNo.HasValue)
            {
                return await _miEntryRep.AsQueryable()
                    .FirstAsync(x => x.Id == barcode.SrcBillId.Value && x.OperNo == barcode.CurOperNo.Value);
            }

            return null;
        }

        /// <summary>
        /// 查询当前制令工序对应的工序
        /// </summary>
        private async Task<EngOper> GetCurrentOperAsync(PrdMiEntry currentEntry)
        {
            // Soft-deleted operations are skipped. GetMatchedEquipmentFromOper reads
            // EquipmentEntries and their Equipment from the object this query returns.
            return await _miEntryRep.Change<EngOper>().AsQueryable()
                .IncludeNavCol(false)
                .FirstAsync(x => x.Id == currentEntry.OperId && !x.IsDelete);
        }

        /// <summary>
        /// 在工序设备列表中按access_token匹配设备
        /// </summary>
        private static EngEquipment GetMatchedEquipmentFromOper(EngOper oper, string accessToken)
        {
            // An operation with no bound equipment yields null, which is reported as
            // CurrentEquipmentMismatch.
            if (oper.EquipmentEntries == null || oper.EquipmentEntries.Count == 0)
            {
                return null;
            }

            // The comparison is ordinal, so "abc" does not match "ABC". Null, deleted or forbidden
            // equipment is ignored even when its token matches, and the first remaining match is
            // returned.
            return oper.EquipmentEntries
                .Select(x => x.Equipment)
                .FirstOrDefault(x => x != null
                                     && !x.IsDelete
                                     && !x.IsForbid
                                     && string.Equals(x.AccessToken, accessToken, StringComparison.Ordinal));
        }

        /// <summary>
        /// 复用工序上报模块生成工序上报单，并由工序上报模块完成条码状态流转
        /// </summary>
        private async Task CreateOperReportAndApplyBarcodeResultAsync(BdBarcode barcode, PrdMiEntry currentEntry, EngEquipment currentEquipment,
            string okNg)
        {
            // Passing IsNoTran means a transaction is opened only when the connection has none
            // active. The report, the inspection and the status refresh all run inside this
            // context.
            var uow = _barcodeRep.RootContext.CreateContext(_barcodeRep.Context.Ado.IsNoTran());
            try
            {
                // 复用工序上报模块，确保当前工序上报和条码状态流转保持一致
                var operProcessService = PrdOperProcess.ProjGetOperProcessByMiEntry(_serviceProvider, currentEntry.Id, currentEntry.EntryId);
                // Read before ProjFinishWork runs and handed to RefreshStatus under the entry's
                // EntryId in the NG branch.
                var originalQualifiedQty = currentEntry.QualifiedQty;
                var finishWorkInfo = BuildFinishWorkInfo(barcode, currentEntry, currentEquipment, okNg);
                await operProcessService.ProjFinishWork(finishWorkInfo, true);

                // In the NG branch, an exception from the inspection or the status refresh skips
                // Commit, so the report is discarded along with it.
                if (string.Equals(okNg, "NG", StringComparison.OrdinalIgnoreCase))
                {
                    await CreateNgInspectAsync(barcode, currentEntry, currentEquipment);
                    _serviceProvider.GetRequiredService<PrdMiService>()
                        .RefreshStatus(new List<long> { currentEntry.Id }, true, new Dictionary<long, decimal>
                        {
                            [currentEntry.EntryId] = originalQualifiedQty
                        });
                }

                // Reached only when every step has succeeded; on any exception the context is
                // disposed without committing.
                uow.Commit();
            }
            finally
            {
                // 非本地调用不会走AOP拦截，需手动创建工作单元保证工序上报流水能先落库
                uow?.Dispose();
            }
        }

        /// <summary>
        /// 解析外部接口生成工序上报流水使用的用户
        /// </summary>
        private long ResolveReportUserId()
        {
            // Anonymous calls leave UserId at zero or below, so reports are attributed to the
            // fallback user.
            if (_userManager.UserId <= 0)
            {
                return DefaultInterfaceReportUserId;
            }

            return _userManager.UserId;
        }

        /// <summary>
        /// 构建工序上报信息
        /// </summary>
        private PrdOperProcessFinishWorkInfo BuildFinishWorkInfo(BdBarcode barcode, PrdMiEntry currentEntry,
            EngEquipment currentEquipment, string okNg)
        {
            // A barcode quantity of zero or less counts as 1. For example, Qty 5 with OK gives
            // qualified 5 and unqualified 0, and Qty 0 with NG gives qualified 0 and unqualified
            // 1.
            var completeQty = barcode.Qty <= 0 ? 1 : barcode.Qty;
            var isNg = string.Equals(okNg, "NG", StringComparison.OrdinalIgnoreCase);
            var qualifiedQty = isNg ? 0 : completeQty;
            var unQualifiedQty = isNg ? completeQty : 0;

            return new PrdOperProcessFinishWorkInfo
            {
                DispatchId = 0,
                MiId = currentEntry.Id,
                MiEntryId = currentEntry.EntryId,
                // 未登录时统一使用固定系统用户上报。
                ReportEmpId = ResolveReportUserId(),
                EquipmentId = currentEquipment.Id,
                QualifiedQty = qualifiedQty,
                UnQualifiedQty = unQualifiedQty,
                EquipmentTime = 0,
                IsLastReport = false,
                IsReleaseEquipment = false,
                FinishTime = DateTime.Now,
                Memo = "设备接口回传",
                FuncKey = "prdInspectPass",
                BarcodeDetails = new List<PrdOperReportDeskBarcodeDetail>
                {
                    new PrdOperReportDeskBarcodeDetail
                    {
                        // One detail line for this barcode. NG marks it unfinished and as needing
                        // repair, while OK marks it finished.
                        BarcodeId = barcode.Id,
                        QualifiedQty = qualifiedQty,
                        UnQualifiedQty = unQualifiedQty,
                        IsFinished = !isNg,
                        OkNg = okNg,
                        IsRepair = isNg
                    }
                }
            };
        }

        /// <summary>
        /// 创建系统巡检NG检验单并审核
        /// </summary>
        private async Task CreateNgInspectAsync(BdBarcode barcode, PrdMiEntry currentEntry, EngEquipment currentEquipment)
        {
            // Resolved here because it is needed only in the NG branch.
            var inspectService = _serviceProvider.GetRequiredService<QmInspectService>();
            // The order header is looked up by the entry's Id, which is the same key used as MiId
            // in the finish-work info.
            var mi = await _miEntryRep.Change<PrdMi>().AsQueryable()
                .Where(x => x.Id == currentEntry.Id)
                .FirstAsync();
            if (mi == null)
            {
                throw Oops.Bah("未找到当前条码对应的生产制令单，无法生成NG检验单");
            }
            // Picks the enabled, non-deleted defect reason with the lowest Number.
            long? defectReasonId = await ResolveDefaultDefectReasonIdAsync();
            if (!defectReasonId.HasValue)
            {
                throw Oops.Bah("接口回传NG时，系统未配置可用不良原因，无法自动生成检验单");
            }
            
            // Uses the same quantity rule as BuildFinishWorkInfo, so the inspected quantity equals
            // the unqualified quantity reported for the operation.
            var completeQty = barcode.Qty <= 0 ? 1 : barcode.Qty;
            // 接口回传NG属于系统自动创建的巡检检验单。
            var inspect = new QmInspect
            {
                Id = YitIdHelper.NextId(),
                DocumentStatus = DocumentStatus.Draft,
                Memo = "设备接口回传NG自动生成巡检检验单",
                BusinessType = QmInspectBusinessType.InspectionInspect,
                CustomerId = null,
                SupplierId = null,
                OperNo = currentEntry.OperNo,
                OperId = currentEntry.OperId,
                MaterialId = mi.MaterialId,
                UnitId = mi.UnitId,
                InspectQty = completeQty,
                BatchNo = mi.BatchNo,
                OrderBillNo = mi.OrderBillNo,
                SrcBillKey = "PrdMi",
                SrcBillNo = mi.BillNo,
                SrcBillEntrySeq = currentEntry.Seq,
                SrcBillId = mi.Id,
                SrcBillEntryId = currentEntry.EntryId,
                InspectType = null,
                InspectResult = QmInspectResult.InspectFail,
                InspectHandle = QmInspectHandle.InspectHandlePendingProcessing,
                ReworkOperId = null,
                InspectTime = DateTime.Now,
                QualifiedQty = 0,
                UnqualifiedQty = completeQty,
                InspectEmpId = null,
                OperEmpId = null,
                EquipmentId = currentEquipment.Id,
                OutSrcBillNo = null,
                InspectItemId = null,
                Picture1 = null,
                Picture2 = null,
                Picture3 = null,
                SamplingQty = completeQty,
                LineId = null,
                Entries = new List<QmInspectEntry>(),
                BarcodeEntries = new List<QmInspectBarcodeEntry>
                {
                    new QmInspectBarcodeEntry
                    {
                        EntryId = YitIdHelper.NextId(),
                        Id = YitIdHelper.NextId(),
                        Seq = 1,
                        BarcodeId = barcode.Id,
                        InspectQty = completeQty,
                        UnqualifiedQty = completeQty,
                        DefectReasonId = defectReasonId.Value,
                        RepairResult = null
                    }
                }
            };
            // The inspection is saved as Draft and audited immediately within the same unit of
            // work.
            await inspectService.AddAsync(inspect);
            // Only the first audit result is examined. If the audit returns an empty list, nothing
            // is thrown.
            var auditResult = (await inspectService.AuditAsync(new IdsInput { Ids = new List<long> { inspect.Id } }))
                .FirstOrDefault();
            // The property pattern is false for a null result, so only an explicit failure raises
            // its message.
            if (auditResult is { IsSuccess: false })
            {
                throw Oops.Bah(auditResult.Message);
            }
        }

        /// <summary>
        /// 解析一个可用的不良原因ID
        /// </summary>
        private async Task<long?> ResolveDefaultDefectReasonIdAsync()
        {
            // Projecting to long? makes FirstAsync return null on an empty set instead of 0, which
            // lets the caller's HasValue check detect that no defect reason is configured.
            return await _barcodeRep.Change<QmDefectReason>().AsQueryable()
                .Where(x => !x.IsDelete && !x.IsForbid)
                .OrderBy(x => x.Number)
                .Select(x => (long?)x.Id)
                .FirstAsync();
        }

        /// <summary>
        /// 构建接口日志
        /// </summary>
        private SysProductionMachineInterfaceLog BuildLog(string accessToken, string requestFrom,
            ProductionMachineInterfaceInput input, DateTime beginTime)
        {
            // Stores the raw sn and result before any trimming or normalizing. ClientIp is null
            // when there is no HTTP context.
            return new SysProductionMachineInterfaceLog
            {
                Id = YitIdHelper.NextId(),
                InterfaceName = "machineInterface",
                RequestTime = beginTime,
                AccessToken = accessToken,
                RequestFrom = requestFrom,
                Sn = input?.Sn,
                Result = input?.Result,
                RequestBody = input == null ? null : JSON.Serialize(input),
                ClientIp = _httpContextAccessor.HttpContext?.Connection?.RemoteIpAddress?.ToString()
            };
        }

        /// <summary>
        /// 构建机台接口1日志
        /// </summary>
        private SysProductionMachineInterfaceLog BuildMachineInterface1Log(string accessToken, string requestFrom,
            MachineInterface1Input input, DateTime beginTime)
        {
            // Same shape as BuildLog; the InterfaceName value separates the two routes in the
            // shared log table.
            return new SysProductionMachineInterfaceLog
            {
                Id = YitIdHelper.NextId(),
                InterfaceName = "machineInterface1",
                RequestTime = beginTime,
                AccessToken = accessToken,
                RequestFrom = requestFrom,
                Sn = input?.Sn,
                Result = input?.Result,
                RequestBody = input == null ? null : JSON.Serialize(input),
                ClientIp = _httpContextAccessor.HttpContext?.Connection?.RemoteIpAddress?.ToString()
            };
        }

        /// <summary>
        /// 去除首尾空白并将空串转为null
        /// </summary>
        private static string TrimToNull(string value)
        {
            // Examples: "  " becomes null, and " 3.2 " becomes "3.2".
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return value.Trim();
        }

        /// <summary>
        /// 保存接口日志
        /// </summary>
        private async Task SaveLogAsync(SysProductionMachineInterfaceLog log, DateTime beginTime, string responseCode,
            Exception requestException, ProductionMachineInterfaceReason? responseReason)
        {
            try
            {
                var finishTime = DateTime.Now;
                log.ResponseTime = finishTime;
                // Math.Max keeps the elapsed time from going negative if the clock moves
                // backwards, and the int cast drops fractional milliseconds.
                log.ElapsedMs = (int)Math.Max(0, (finishTime - beginTime).TotalMilliseconds);
                log.ResponseCode = string.IsNullOrWhiteSpace(responseCode) ? null : responseCode;
                // Only M0001 counts as success, compared case-insensitively; an empty code or any
                // failure code gives false.
                log.IsSuccess = string.Equals(responseCode, ProductionMachineInterfaceCode.M0001.ToString(),
                    StringComparison.OrdinalIgnoreCase);
                // The full exception text is preferred, then the reason's description, then the
                // enum name. A Success reason therefore still fills ErrorMessage.
                log.ErrorMessage = requestException?.ToString() ??
                                   responseReason?.GetDescription() ??
                                   responseReason?.ToString();
                await _logRep.InsertAsync(log);
            }
            catch
            {
                // 日志写入失败不影响接口主流程返回
            }
        }

        /// <summary>
        /// Production machine interface validation result.
        /// </summary>
        private sealed class MachineInterfaceValidateResult
        {
            /// <summary>
            /// Indicates whether the validation succeeds.
            /// </summary>
            public bool IsSuccess { get; private init; }

            /// <summary>
            /// Response code returned to the caller.
            /// </summary>
            public string ResponseCode { get; private init; }

            /// <summary>
            /// Response reason written to the interface log.
            /// </summary>
            public ProductionMachineInterfaceReason? ResponseReason { get; private init; }

            /// <summary>
            /// Barcode in [BdBarcode].
            /// </summary>
            public BdBarcode Barcode { get; private init; }

            /// <summary>
            /// Current production order entry in [PrdMiEntry].
            /// </summary>
            public PrdMiEntry CurrentEntry { get; private init; }

            /// <summary>
            /// Current operation in [EngOper].
            /// </summary>
            public EngOper CurrentOper { get; private init; }

            /// <summary>
            /// Current equipment in [EngEquipment].
            /// </summary>
            public EngEquipment CurrentEquipment { get; private init; }

            /// <summary>
            /// Normalized OK/NG result.
            /// </summary>
            public string OkNg { get; private init; }

            /// <summary>
            /// Creates a failed validation result.
            /// </summary>
            public static MachineInterfaceValidateResult Fail(string responseCode, ProductionMachineInterfaceReason responseReason)
            {
                // A failure leaves all context properties null, so callers must check IsSuccess
                // before reading them.
                return new MachineInterfaceValidateResult
                {
                    IsSuccess = false,
                    ResponseCode = responseCode,
                    ResponseReason = responseReason
                };
            }

            /// <summary>
            /// Creates a successful validation result.
            /// </summary>
            public static MachineInterfaceValidateResult Success(BdBarcode barcode, PrdMiEntry currentEntry, EngOper currentOper,
                EngEquipment currentEquipment, string okNg)
            {
                // A success leaves ResponseCode and ResponseReason null; MachineInterface sets its
                // own code and reason after posting the report.
                return new MachineInterfaceValidateResult
                {
                    IsSuccess = true,
                    Barcode = barcode,
                    CurrentEntry = currentEntry,
                    CurrentOper = currentOper,
                    CurrentEquipment = currentEquipment,
                    OkNg = okNg
                };
            }
        }
    }
}
