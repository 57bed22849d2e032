/*
 * Runs a handheld-terminal workflow that reports completion of a production operation against a
 * dispatch that was started but has no completion report yet. Each transaction's state sits in a
 * data object fetched by tranId. Scans and lookups fill in the started-work record, equipment,
 * cutters and reporting employee, and field edits set quantities, memo and the release flag. Most
 * of these changes end in RefreshShow, which rebuilds the display object and passes it to the data
 * cache service. Submit checks the collected state and hands it to the operation process's
 * finish-work routine, so a started-work record must be chosen before equipment is picked or
 * Submit is called.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Furion.Localization;
using Furion.UnifyResult;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.Prd
{
    /// <summary>
    /// 工序完工
    /// </summary>
    /// <param name="serviceProvider"></param>
    public class PdaOperProcessFinishModel(IServiceProvider serviceProvider): PdaModelBillBase<PdaOperProcessFinishShow, PdaOperProcessFinishData>(serviceProvider)
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private SqlSugarRepository<PrdOperReport> Rep => App.GetService<SqlSugarRepository<PrdOperReport>>(serviceProvider);

        /// <summary>
        /// 键
        /// </summary>
        public override string Key { get; } = "OperProcessFinish";

        /// <summary>
        /// 模板
        /// </summary>
        public override IPdaSchema BillSchema { get; }

        public override void Initialization()
        {
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            // The data and display objects are both looked up by tranId, so the display is always
            // rebuilt from the current transaction state rather than patched field by field.
            var pdaData = GetPdaData(tranId);

            var pdaShow = GetPdaShow(tranId);

            // 刷新显示
            pdaShow.DispatchNo = pdaData.OperProcess?.CurrentDispatch?.BillNo;
            pdaShow.MiBillNo = pdaData.OperProcess?.CurrentMi?.BillNo;
            pdaShow.OperName = pdaData.OperProcess?.CurrentEntry.MiEntry.Oper?.Name;
            pdaShow.EquipmentName = pdaData.Equipment?.Name;
            // When no cutters are set, the display gets null rather than an empty list.
            pdaShow.Cutters = pdaData.Cutters?.Select(x => x.Name).ToList();
            pdaShow.MaterialName = pdaData.OperProcess?.CurrentMi?.Material?.Name;
            pdaShow.Specification = pdaData.OperProcess?.CurrentMi?.Material?.Specification;
            pdaShow.OperQty = pdaData.OperProcess?.CurrentEntry?.MiEntry?.OperQty;
            // The executable quantity is recomputed from the process on every refresh, and it is
            // null until a dispatch has been selected.
            pdaShow.CanExecQty = pdaData.OperProcess?.CanExecQty();
            pdaShow.QualifiedQty = pdaData.QualifiedQty;
            pdaShow.UnQualifiedQty = pdaData.UnQualifiedQty;
            pdaShow.ReportEmpName = pdaData.ReportEmp?.Name;
            pdaShow.IsReleaseEquipment = pdaData.IsReleaseEquipment;
            pdaShow.Memo = pdaData.Memo;

            // 缓存 Show 数据
            DataCacheService.SaveRedis(this.Key, tranId);
        }

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        public override void BillDataInitialization(IPdaData pdaData)
        {
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        /// <param name="isRepeat">是否重复提交</param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public override Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            //如果是人员
            if (serviceProvider.GetService<BdEmployeeModel>().TryParse(barcode, out var empNumber))
            {
                // Only employees that are not forbidden count, and First returns null when nothing
                // matches, which triggers the error. Because this branch runs first, a barcode
                // that parses as an employee code never reaches the dispatch lookup.
                var emp = Rep.Change<BdEmployee>().AsQueryable().Where(u => u.IsForbid == false && u.Number == empNumber).First()
                    ?? throw Oops.Bah("完工人员不存在");

                SelectLookupReportEmp(tranId, emp.Id);
                return Task.CompletedTask;
            }

            // Any other barcode is searched as a dispatch or manufacturing order number: no match
            // is an error, one match is selected at once, and several matches go back to the
            // client to choose from.
            var lookupOutputs = LookupBill(tranId, barcode);
            if (lookupOutputs.Count == 0)
            {
                throw Oops.Bah($"没有找到派工单号或制令单号[{barcode}]");
            }
            else if (lookupOutputs.Count == 1)
            {
                // The lookup key holds the started-work record Id, not the dispatch Id, which is
                // what SelectLookupDispatchStartWork expects.
                SelectLookupDispatchStartWork(tranId, Convert.ToInt64(lookupOutputs[0].Key));
                return Task.CompletedTask;
            }

            // Code 998 marks a multiple-choice answer. The list is passed through
            // UnifyContext.Fill because this method returns no data of its own.
            var multiLookupResult = new PdaExtrasRestfulResult<List<PdaLookupOutput>>()
            {
                Code = 998,
                Message = null,
                Data = lookupOutputs,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            UnifyContext.Fill(multiLookupResult);

            // Task 异步调用无法响应多个数据
            return Task.CompletedTask;
        }

        /// <summary>
        /// 查找查询输出
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey">“Bill” 单据制令单 “Equipment” 设备 “ReportEmp” 完工人员</param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // An unknown lookup key throws NotImplementedException instead of returning an empty
            // list.
            var lookupOutputs = lookupKey switch
            {
                "Bill" => LookupBill(tranId, lookupValue),
                "Equipment" => LookupEquipment(tranId, lookupValue),
                "ReportEmp" => LookupReportEmp(tranId, lookupValue),
                _ => throw new NotImplementedException(),
            };
            return Task.FromResult(lookupOutputs);
        }

        /// <summary>
        /// 选择查询数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey">“Bill” 单据制令单 “Equipment” 设备 “ReportEmp” 完工人员</param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // valueKey must be an Int64 string, and a non-numeric value makes Convert.ToInt64
            // throw FormatException. For "Bill" it is a started-work Id taken from LookupBill's
            // output.
            switch (lookupKey)
            {
                case "Bill":
                    SelectLookupDispatchStartWork(tranId, Convert.ToInt64(valueKey));
                    break;
                case "Equipment":
                    SelectLookupEquipment(tranId, Convert.ToInt64(valueKey));
                    break;
                case "ReportEmp":
                    SelectLookupReportEmp(tranId, Convert.ToInt64(valueKey));
                    break;
                default:
                    throw new NotImplementedException();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 查找查询输出“Bill”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private List<PdaLookupOutput> LookupBill(long tranId, string lookupValue)
        {
            // The scanned text is split into a bill number, used as a substring filter, and an
            // operation number, applied only when it is greater than zero.
            var (billNo, operNo) = PrdOperProcess.ScanCodeParsing(lookupValue);

            // The inner join with started-work records keeps only dispatches that have been
            // started. A dispatch with several unreported start records yields one row per record,
            // so it can appear more than once. Newest begin dates come first.
            var query = Rep.Change<PrdDispatch>().AsQueryable()
                .LeftJoin<PrdMi>((d, m) => d.MiId == m.Id)
                .LeftJoin<PrdMiEntry>((d, m, me) => d.MiEntryId == me.EntryId)
                .LeftJoin<EngOper>((d, m, me, o) => d.OperId == o.Id)
                .InnerJoin<PrdOperStartWork>((d, m, me, o, s) => d.Id == s.DispatchId)
                .LeftJoin<BdEmployee>((d, m, me, o, s, e) => s.OperEmpId == e.Id)
                .Where((d, m, me, o, s, e) => d.DocumentStatus == DocumentStatus.Approved && d.IsCancel == false && d.IsOutSrc == false) // 派工单已审核
                .Where((d, m, me, o, s, e) => me.OperStatus == PrdOperStatus.Started) // 工序状态：已开工(生产中、派工完成都在此状态)
                .Where((d, m, me, o, s, e) => d.DispatchStatus == PrdDispatchStatus.执行中) // 派工状态：执行中
                .Where((d, m, me, o, s, e) => s.OperReportId == null) // 还未完工
                .WhereIF(!string.IsNullOrEmpty(lookupValue), (d, m, me, o, s, e) => d.BillNo.Contains(billNo) || m.BillNo.Contains(billNo) || m.EsBillNo.Contains(billNo))
                .WhereIF(operNo > 0, (d, m, me, o, s, e) => d.OperNo == operNo)
                .OrderBy((d, m, me, o, s, e) => d.BeginDate, OrderByType.Desc);
            // The query is projected and materialised first, and the text is built in memory with
            // localized labels. Quantities use 0.####, so 12.5000 shows as "12.5" and 3 as "3".
            return query.Select((d, m, me, o, s, e) => new
            {
                d.Id,
                StartWorkId = s.Id,
                DispatchBillNo = d.BillNo,
                MiBillNo = m.BillNo,
                d.BeginDate,
                OperName = o.Name,
                d.FinishQty,
                d.DispatchQty,
                OperEmpName = e.Name,
                s.StartTime
            })
            .ToList()
            .Select(item => new PdaLookupOutput()
            {
                Key = (item.StartWorkId).ToString() ?? "",
                Title = $"{item.DispatchBillNo}[{item.MiBillNo}] {L.Text["派工日期:"]} {item.BeginDate:yyyy-MM-dd}",
                SubTitle = $"{item.OperName} - {item.FinishQty:0.####} / {item.DispatchQty:0.####} {L.Text["开工:"]} {item.OperEmpName} - {item.StartTime:yyyy-MM-dd HH:mm:ss}"
            })
            .ToList();
        }

        /// <summary>
        /// 查找查询输出“Equipment”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private List<PdaLookupOutput> LookupEquipment(long tranId, string lookupValue)
        {
            // Equipment is matched by a substring of either number or name and capped at 20 rows,
            // with no ordering applied.
            var items = Rep.Change<EngEquipment>().AsQueryable()
                .Where(r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue))
                .Take(20)
                .ToList();

            return items.Select(item => new PdaLookupOutput()
            {
                Key = item.Id.ToString() ?? "",
                Title = item.Number,
                SubTitle = item.Name
            }).ToList();
        }

        /// <summary>
        /// 查找查询输出“ReportEmp”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private List<PdaLookupOutput> LookupReportEmp(long tranId, string lookupValue)
        {
            // When the input parses as an employee barcode, the search uses the extracted employee
            // number instead of the raw text.
            if (serviceProvider.GetService<BdEmployeeModel>().TryParse(lookupValue, out var empNumber))
            {
                lookupValue = empNumber;
            }

            // Forbidden employees are left out, and at most 20 matches come back.
            var items = Rep.Change<BdEmployee>().AsQueryable()
                .Where(r => (r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue)) && r.IsForbid == false)
                .Take(20)
                .ToList();

            return items.Select(item => new PdaLookupOutput()
            {
                Key = item.Id.ToString() ?? "",
                Title = item.Number,
                SubTitle = item.Name
            }).ToList();
        }

        /// <summary>
        /// 选择查询数据“Bill”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="startWorkId"></param>
        private void SelectLookupDispatchStartWork(long tranId, long startWorkId)
        {
            var pdaData = GetPdaData(tranId);
            // The operator and equipment on the started-work record become the defaults for the
            // reporting employee and equipment below.
            var operStartWork = Rep.Change<PrdOperStartWork>().AsQueryable().IncludeNavCol(false).First(u => u.Id == startWorkId) ?? throw Oops.Bah($"工序开工单Id[{startWorkId}] 不存在");
            var disparchId = operStartWork.DispatchId;

            // This confirms the dispatch exists before its operation process is built.
            var dbNavData = Rep.Change<PrdDispatch>().AsQueryable().First(u => u.Id == disparchId) ?? throw Oops.Bah($"派工单Id[{disparchId}] 不存在");
            var operProcess = PrdOperProcess.GetOperProcess(serviceProvider, disparchId);
            // A dispatch with nothing left to complete is rejected here. For example, a CanExecQty
            // of 0 stops the selection before any state changes.
            if (operProcess.CanExecQty() <= 0)
            {
                throw Oops.Bah($"派工单[{operProcess.CurrentDispatch.BillNo}]没有可完工数量");
            }
            // Switching dispatch clears the cutters and zeroes both quantities so values from the
            // previous dispatch do not carry over. Memo and IsReleaseEquipment are kept.
            pdaData.OperProcess = operProcess;
            pdaData.ReportEmp = operStartWork.OperEmp;
            pdaData.Equipment = operStartWork.Equipment;
            pdaData.Cutters?.Clear();
            pdaData.QualifiedQty = 0;
            pdaData.UnQualifiedQty = 0;

            RefreshShow(tranId);
        }

        /// <summary>
        /// 选择查询数据“Equipment”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="equipmentId"></param>
        private void SelectLookupEquipment(long tranId, long equipmentId)
        {
            var pdaData = GetPdaData(tranId);
            var equipment = Rep.Change<EngEquipment>().GetFirst(r => r.Id == equipmentId) ?? throw Oops.Bah($"不存在设备[{equipmentId}]");
            // This needs OperProcess to be set already, because it is dereferenced without a null
            // check. The async cutter query is waited on synchronously.
            var cutters = pdaData.OperProcess.GetCutterForEquipment(equipment.Id).GetAwaiter().GetResult();
            // The cutter list is replaced as a whole, and any earlier selection is dropped.
            pdaData.Cutters = cutters;
            pdaData.Equipment = equipment;

            RefreshShow(tranId);
        }

        /// <summary>
        /// 选择查询数据“ReportEmp”
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="reportEmpId"></param>
        private void SelectLookupReportEmp(long tranId, long reportEmpId)
        {
            var pdaData = GetPdaData(tranId);
            // Unlike the scan path in ScanBarcode, this selection by Id does not exclude forbidden
            // employees.
            var reportEmp = Rep.Change<BdEmployee>().AsQueryable().First(r => r.Id == reportEmpId) ?? throw Oops.Bah($"不存在人员[{reportEmpId}]");
            pdaData.ReportEmp = reportEmp;

            RefreshShow(tranId);
        }

        /// <summary>
        /// 删除数据 "Cutter"
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="dataKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat">是否重复提交</param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Checks run in a fixed order: dispatch selected, then payload parsed, then reporting
            // employee, finish time and quantity. The first failure stops the submit.
            var pdaData = GetPdaData(tranId);
            if (pdaData.OperProcess == null)
            {
                throw Oops.Bah("请先选择派工单");
            }
            var operProcess = pdaData.OperProcess;

            var json = submitData?.ToString() ?? "";
            // submitData is turned into text with ToString and parsed as JSON, and only FinishTime
            // is read from it. The other values come from the transaction state.
            var extrasData = JSON.Deserialize<ProcessFinishSubmitData>(json);
            if (pdaData.ReportEmp == null)
            {
                throw Oops.Bah("请先选择完工人员");
            }
            if (!extrasData.FinishTime.HasValue)
            {
                throw Oops.Bah("请先选择完工时间");
            }
            // Only the sum is checked. For example, 0 qualified and 0 unqualified is rejected,
            // while 0 qualified and 2 unqualified is accepted.
            if(pdaData.QualifiedQty + pdaData.UnQualifiedQty <= 0)
            {
                throw Oops.Bah("完工数量必须大于0");
            }

            // The process is rebuilt from the dispatch Id instead of reusing the cached instance,
            // so the finish runs against current database state. Defect reasons, equipment time
            // and the last-report flag are fixed at null, 0 and false.
            await PrdOperProcess.GetOperProcess(serviceProvider, operProcess.CurrentDispatch.Id).FinishWork(new PrdOperProcessFinishWorkInfo()
            {
                DispatchId = operProcess.CurrentDispatch.Id,
                ReportEmpId = pdaData.ReportEmp.Id,
                EquipmentId = pdaData.Equipment?.Id,
                QualifiedQty = pdaData.QualifiedQty,
                UnQualifiedQty = pdaData.UnQualifiedQty,
                DefectReasons = null,
                EquipmentTime = 0,
                IsLastReport = false,
                IsReleaseEquipment = pdaData.IsReleaseEquipment,
                FinishTime = extrasData.FinishTime.Value,
                Memo = pdaData.Memo,
            });
        }

        /// <summary>
        /// 提交并返回
        /// 用于基于 Pda 接口实现的 Http 接口添加工序开工报告单(返回报告单)
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat">是否重复提交</param>
        /// <returns></returns>
        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // This model only supports Submit, so every call to this method throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 选择字段数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Only the four keys below are handled, and any other key is ignored without a
            // refresh.
            var pdaData = GetPdaData(tranId);
            switch (fieldKey)
            {
                case "QualifiedQty":
                    // Convert.ToDecimal parses with the current culture, returns 0 for null and
                    // throws FormatException for non-numeric text.
                    pdaData.QualifiedQty = Convert.ToDecimal(fieldValue);
                    RefreshShow(tranId);
                    break;
                case "UnQualifiedQty":
                    pdaData.UnQualifiedQty = Convert.ToDecimal(fieldValue);
                    RefreshShow(tranId);
                    break;
                case "Memo":
                    // A null memo is stored as an empty string.
                    pdaData.Memo = fieldValue ?? "";
                    RefreshShow(tranId);
                    break;
                case "IsReleaseEquipment":
                    // Convert.ToBoolean accepts "true" or "false" in any case, returns false for
                    // null and throws on any other text.
                    pdaData.IsReleaseEquipment = Convert.ToBoolean(fieldValue);
                    RefreshShow(tranId);
                    break;
                default:
                    break;
            }
            return Task.CompletedTask;
        }
    }
}
