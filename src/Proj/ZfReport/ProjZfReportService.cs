/*
 * Serves HTTP endpoints over inspection process records: a paged search, two detail lookups and a
 * push to a K3Cloud form. The search merges the ProcessRecord and LannoliaProcessRecord tables,
 * each left-joined to barcode data, into one UNION ALL query, so sorting and paging apply across
 * both. Each detail lookup loads one record plus its logs and images and attaches the images to
 * their logs in memory. The push runs under a process-wide lock and reads logs that are not yet
 * uploaded. For each log it builds a bill model, saves it through a client built from the admin
 * account's ERP settings, and flags the log as uploaded if the save succeeds. Every attempt,
 * successful or not, is written to PdaSaveBillParamLog.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using FluentEmail.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NewLife.Threading;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Proj.ZfReport.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Lannolia;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Entity.Zf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Proj.ZfReport;

/// <summary>
/// 管理后台-报表统计/导出管理接口
/// </summary>
[ApiDescriptionSettings("采埃孚设备检验", Name = "ProjZfReport", Order = 100)]
public class ProjZfReportService : IDynamicApiController
{
    //检测录入单表单Id
    private const string FormId = "ke7d38d0b80084b31a55ab54ca5af02ec";

    /// <summary>
    /// Kept so that each call can resolve the SqlSugar client, repositories and the account service
    /// from the same provider.
    /// </summary>
    private IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Base repository; other tables are reached through Change&lt;T&gt;(), which reuses its
    /// database context.
    /// </summary>
    private SqlSugarRepository<ProcessRecord> Req { get; set; }

    /// <summary>
    /// Static, so it is shared by every instance of the service. It serializes all ZfPushK3Cloud
    /// calls in this process, which keeps two pushes from reading the same unflagged logs and
    /// saving them twice.
    /// </summary>
    private static readonly AsyncSemaphore SemaphoreSlim = new();

    private readonly Dictionary<string, string> _processTypes = new()
    {
        { "LeiDiao", "镭雕" },
        { "DaoTong", "导通" },
        { "QiMi", "气密" },
        { "Ccd", "CCD" }
    };

    public ProjZfReportService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        // Resolved once per service instance and used by the detail and push endpoints.
        Req = App.GetService<SqlSugarRepository<ProcessRecord>>(serviceProvider);
    }

    [HttpPost("zfReportPage")]
    public async Task<SqlSugarPagedList<object>> ZfReportPage(ZfReportPageInput input)
    {
        // The BarBarcode join uses this configured table name instead of the entity's mapped
        // table.
        var mesDeviceConnectionTableName =
            App.GetConfig<string>("MesDeviceConnectionTableName", false);
        // Both queries and their union run on this tenant connection, not on the default one that
        // Req uses.
        var db = App.GetService<ISqlSugarClient>(ServiceProvider).AsTenant()
            .GetConnectionScope("1300000000003");
        // Text filters are substring matches, and a filter is skipped when its input is null or
        // empty. Date bounds are inclusive. Because this is a left join, a record with no barcode
        // row has null t2 columns, so setting any barcode-side filter (material, bill, device)
        // drops that record.
        var wqp1 = db.Queryable<ProcessRecord>()
            .LeftJoin<BarBarcode>((t1, t2) => t1.Barcode == t2.Barcode, mesDeviceConnectionTableName)
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), (t1, t2) => t1.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2) => t2.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2) => t2.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.MoBillNo), (t1, t2) => t2.SourceBillNo.Contains(input.MoBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.PrdLine), (t1, t2) => t1.PrdLine.Contains(input.PrdLine))
            .WhereIF(!string.IsNullOrEmpty(input.ProcessName), (t1, t2) => t1.ProcessName.Contains(input.ProcessName))
            .WhereIF(!string.IsNullOrEmpty(input.DeviceName), (t1, t2) => t2.DeviceName.Contains(input.DeviceName))
            .WhereIF(input.CreateTimeBegin != null, (t1, t2) => t1.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd != null, (t1, t2) => t1.CreateTime <= input.CreateTimeEnd)
            .Select<object>((t1, t2) => new
            {
                t1.Id,
                t1.Barcode,
                t1.PrdLine,
                DeviceName = t2.DeviceName,
                t1.ProcessName,
                SourceBillNo = t2.SourceBillNo,
                MaterialNumber = t2.MaterialNumber,
                MaterialName = t2.MaterialName,
                t1.IsSuccess,
                t1.CreateTime,
                Type = 1
            });
        // Mirrors the first query with the same filters. The projection must keep the same columns
        // in the same order for UNION ALL to line up. Type = 2 marks rows from the Lannolia table,
        // since Ids from the two tables may overlap.
        var wqp2 = db.Queryable<LannoliaProcessRecord>()
            .LeftJoin<BarBarcode>((t1, t2) => t1.Barcode == t2.Barcode, mesDeviceConnectionTableName)
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), (t1, t2) => t1.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2) => t2.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2) => t2.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.MoBillNo), (t1, t2) => t2.SourceBillNo.Contains(input.MoBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.PrdLine), (t1, t2) => t1.PrdLine.Contains(input.PrdLine))
            .WhereIF(!string.IsNullOrEmpty(input.ProcessName), (t1, t2) => t1.ProcessName.Contains(input.ProcessName))
            .WhereIF(!string.IsNullOrEmpty(input.DeviceName), (t1, t2) => t2.DeviceName.Contains(input.DeviceName))
            .WhereIF(input.CreateTimeBegin != null, (t1, t2) => t1.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd != null, (t1, t2) => t1.CreateTime <= input.CreateTimeEnd)
            .Select<object>((t1, t2) => new
            {
                t1.Id,
                t1.Barcode,
                t1.PrdLine,
                DeviceName = t2.DeviceName,
                t1.ProcessName,
                SourceBillNo = t2.SourceBillNo,
                MaterialNumber = t2.MaterialNumber,
                MaterialName = t2.MaterialName,
                t1.IsSuccess,
                t1.CreateTime,
                Type = 2
            });
        // UNION ALL keeps every row from both sides, and the result is wrapped as a subquery so
        // that ordering and paging see one combined set.
        var wqp =
            db.Queryable<object>((db.UnionAll(wqp1, wqp2)));
        // Sorting comes from the input's order fields and is applied before paging, so a page can
        // mix rows from both tables.
        return await wqp.OrderBuilder(input).ToPagedListAsync<object>(input.Page, input.PageSize);
    }

    [HttpPost("zfGetDetail")]
    public async Task<ZfDetailInfo> ZfGetDetail(IdInput input)
    {
        // Looks up the ProcessRecord table only; a Lannolia row (Type 2 in the page) has to go
        // through LannoliaGetDetail.
        var processRecord =
            await Req.Change<ProcessRecord>().GetFirstAsync(r => r.Id == input.Id);
        if (processRecord == null)
        {
            throw Oops.Bah($"没有找到[{input.Id}]流程执行情况");
        }

        // Two queries load all logs and all images for the record; the images are then matched to
        // logs in memory rather than per log.
        var logs = await Req.Change<ProcessRecordLog>().AsQueryable()
            .Where(r => r.ProcessRecordId == processRecord.Id).ToListAsync();
        var images = await Req.Change<ProcessRecordImage>().AsQueryable()
            .Where(r => r.ProcessRecordId == processRecord.Id).ToListAsync();
        // Adapt copies each log's fields into the subclass that carries Images.
        var list = logs.Adapt<List<ProcessRecordLogInfo>>();
        list.ForEach(r =>
        {
            // Matches images on ProcessRecordLogId. A log with no images gets an empty list, and
            // an image whose log id matches no loaded log is left out.
            var li = images.Where(m => m.ProcessRecordLogId == r.Id).ToList();
            r.Images = li;
        });
        return new ZfDetailInfo { ProcessRecord = processRecord, ProcessRecordLogInfos = list };
    }

    [HttpPost("lannoliaGetDetail")]
    public async Task<LannoliaDetailInfo> LannoliaGetDetail(IdInput input)
    {
        // Same flow as ZfGetDetail, but on the Lannolia entity tables.
        var processRecord =
            await Req.Change<LannoliaProcessRecord>().GetFirstAsync(r => r.Id == input.Id);
        if (processRecord == null)
        {
            throw Oops.Bah($"没有找到[{input.Id}]流程执行情况");
        }

        var logs = await Req.Change<LannoliaProcessRecordLog>().AsQueryable()
            .Where(r => r.ProcessRecordId == processRecord.Id).ToListAsync();
        var images = await Req.Change<LannoliaProcessRecordImage>().AsQueryable()
            .Where(r => r.ProcessRecordId == processRecord.Id).ToListAsync();
        var list = logs.Adapt<List<LannoliaProcessRecordLogInfo>>();
        list.ForEach(r =>
        {
            var li = images.Where(m => m.ProcessRecordLogId == r.Id).ToList();
            r.Images = li;
        });

        return new LannoliaDetailInfo { ProcessRecord = processRecord, ProcessRecordLogInfos = list };
    }

    /// <summary>
    /// 回报单据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("zfPushK3Cloud")]
    [AllowAnonymous]
    public async Task<object> ZfPushK3Cloud(ZfPushK3CloudInput input)
    {
        // The lock is released when the using block disposes it, and that also happens when the
        // "no data" exception below is thrown.
        using (await SemaphoreSlim.WaitAsync())
        {
            // Picks only unflagged DaoTong, QiMi and Ccd logs, so LeiDiao logs are never pushed.
            // The optional filters are exact matches, and BeginDate is exclusive.
            var records = await Req.Change<ProcessRecordLog>()
                .AsQueryable()
                .Where(r => r.UploadFlag == false && new string[] { "DaoTong", "QiMi", "Ccd" }.Contains(r.ProcessName))
                .WhereIF(input.RecordId != null, r => r.Id == input.RecordId)
                .WhereIF(!string.IsNullOrEmpty(input.Barcode), r => r.Barcode == input.Barcode)
                .WhereIF(!string.IsNullOrEmpty(input.ProcessName), r => r.ProcessName == input.ProcessName)
                .WhereIF(input.BeginDate != null, r => r.CreateTime > input.BeginDate)
                .ToListAsync();

            // An empty selection is reported as an exception instead of a returned message.
            if (records.Count <= 0)
            {
                throw Oops.Bah($"没有可回传的数据");
            }

            var barRep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            // Every save goes through the admin account's ERP settings, not those of the caller.
            var user = await barRep.Change<SysUser>().GetFirstAsync(r => r.Account == "admin");

            List<string> results = new List<string>();
            List<string> errors = new List<string>();
            foreach (var processRecordLog in records)
            {
                // Starts out as a failure record and is filled in step by step, so the finally
                // block saves whatever stage was reached.
                var log = new PdaSaveBillParamLog
                {
                    Param = "",
                    IsSuccess = false,
                    Result = "",

                    SourceKey = "",
                    TargetKey = FormId,
                    TargetBillId = "",
                    TargetBillNo = "",
                    CreateTime = DateTime.Now,
                    CreateUserId = 0,
                    CreateUserName = "system"
                };
                try
                {
                    // The barcode row supplies the material number, and a missing row fails only
                    // this log.
                    var barcode = await barRep.GetFirstAsync(r => r.Barcode == processRecordLog.Barcode);

                    if (barcode == null)
                    {
                        throw Oops.Bah($"系统没有找到条码[{processRecordLog.Barcode}]");
                    }

                    // Each of these helpers throws for a process name it does not know, and the
                    // catch below records that error for this log only.
                    var 检测工序 = Get检测工序(processRecordLog.ProcessName);

                    var 检测类型 = Get检测类型(processRecordLog.ProcessName);

                    var 单据编号后缀 = Get单据编号后缀(processRecordLog.ProcessName);

                    // FBillNo is the barcode plus a per-process suffix, with "NG" added when
                    // IsSuccess is null or false. For example, barcode X1 on a passing QiMi log
                    // gives X100 and on a failing one gives X100NG. Text2 is "PASS" only on
                    // success. The date is the push time, not the log's CreateTime.
                    JObject t =
                        new()
                        {
                            {
                                "F_asdf_OrgId",
                                new JObject()
                                {
                                    { "FNumber", "101" }
                                }
                            },
                            {
                                "FBillNo",
                                (!processRecordLog.IsSuccess.HasValue || processRecordLog.IsSuccess.Value == false)
                                    ? processRecordLog.Barcode + 单据编号后缀 + "NG"
                                    : processRecordLog.Barcode + 单据编号后缀
                            },
                            //焊缝条码
                            {
                                "F_asdf_Text1", processRecordLog.Barcode
                            },
                            //产品料号
                            {
                                "F_asdf_Base", new JObject()
                                {
                                    { "FNumber", barcode.MaterialNumber }
                                }
                            },
                            {
                                "F_asdf_Text2",
                                (!processRecordLog.IsSuccess.HasValue || processRecordLog.IsSuccess.Value == false)
                                    ? ""
                                    : "PASS"
                            },
                            //检测日期
                            {
                                "F_asdf_Datetime", DateTime.Now
                            },
                            //检测工序
                            {
                                "F_asdf_Combo_ne1", 检测工序
                            },
                            //检测类型
                            {
                                "F_asdf_Combo_qtr", 检测类型
                            },
                        };

                    // Holds the measurement values. DaoTong logs match neither branch below, so
                    // for them this list stays empty.
                    var vs = new List<decimal>();

                    if (processRecordLog.ProcessName.Equals("QiMi", StringComparison.OrdinalIgnoreCase))
                    {
                        // QiMi Data is a JSON object of CmdResult entries, and each entry yields
                        // one value. The value is zero if the command failed, if Result has no
                        // "+", or if the text cannot be parsed. Otherwise it is the text after the
                        // first "+" up to the next ":", so "a+1.25:b" gives 1.25.
                        var ct = JsonConvert
                            .DeserializeObject<Dictionary<string, CmdResult>>(processRecordLog.Data);

                        if (ct != null)
                        {
                            vs = ct.Select(r =>
                            {
                                if (!r.Value.IsSuccess)
                                {
                                    return decimal.Zero;
                                }

                                var items = r.Value.Result.Split("+");

                                if (items.Length < 2)
                                {
                                    return decimal.Zero;
                                }

                                var item = items[1].Split(":")[0];

                                return decimal.TryParse(item, out decimal fv) ? fv : decimal.Zero;
                            }).ToList();
                        }
                    }
                    else if (processRecordLog.ProcessName.Equals("CCD", StringComparison.OrdinalIgnoreCase))
                    {
                        // CCD Data maps keys to comma-separated strings, and every piece becomes
                        // one value, with zero for unparsable pieces. For example, "1.2,x,3" adds
                        // 1.2, 0 and 3.
                        var ct = JsonConvert.DeserializeObject<Dictionary<string, string>>(processRecordLog.Data);

                        if (ct != null)
                        {
                            ct.ForEach(r =>
                            {
                                var items = r.Value.Split(",");

                                foreach (var item in items)
                                {
                                    decimal v = decimal.TryParse(item, out decimal fv) ? fv : decimal.Zero;

                                    vs.Add(v);
                                }
                            });
                        }
                    }

                    var jArray = new JArray();

                    var jobj = new JObject();

                    // The first value goes to F_asdf_Decimal and later ones get an index suffix.
                    // Three values fill F_asdf_Decimal, F_asdf_Decimal1 and F_asdf_Decimal2.
                    for (var j = 0; j < vs.Count; j++)
                    {
                        var rid = j == 0 ? "" : j + "";
                        jobj["F_asdf_Decimal" + rid] = vs[j]; //检测数据
                    }

                    // Exactly one entity row is sent, even when it is empty.
                    jArray.Add(jobj);

                    t["FEntity"] = jArray;

                    // Wraps the model in the Save request shape, with no partial-update or return
                    // fields and with NumberSearch disabled.
                    var job =
                        new JObject
                        {
                            {
                                "NeedUpdateFields", new JArray()
                            },
                            {
                                "NeedReturnFields", new JArray()
                            },
                            {
                                "NumberSearch", false
                            },
                            {
                                "Model", t
                            }
                        };

                    log.Param = job.ToString();
                    // A synchronous call that returns the raw response JSON, which is kept in the
                    // log.
                    var rs = GetK3CloudWebApiClient(user).Save(FormId, job.ToString());

                    log.Result = rs;

                    // Parses the response into success, bill id/number and message.
                    var mq = CommitResult.FromReturnJson("保存", FormId, rs, job.ToString());

                    if (mq.IsSuccess)
                    {
                        log.IsSuccess = true;
                        log.TargetBillId = mq.TargetFId.ToString() ?? "";
                        log.TargetBillNo = mq.TargetBillNo;
                        results.Add($"单据[{mq.TargetBillNo}]保存成功");

                        // Only a successful save sets UploadFlag, so logs that failed stay
                        // selectable for the next push.
                        await Req.Change<ProcessRecordLog>().AsUpdateable()
                            .SetColumns(r => r.UploadFlag == true).Where(r => r.Id == processRecordLog.Id)
                            .ExecuteCommandAsync();
                    }
                    else
                    {
                        // A rejection by the ERP goes into results, not errors, and the log stays
                        // unflagged.
                        results.Add(mq.Message ?? "");
                    }
                }
                catch (Exception e)
                {
                    // Keeps the full stack trace in the saved log, while the response carries only
                    // the message.
                    log.IsSuccess = false;
                    log.Result = e.Message + "\r\n" + e.StackTrace;

                    errors.Add(e.Message);
                }
                finally
                {
                    // Runs for every selected log, so each attempt leaves one PdaSaveBillParamLog
                    // row.
                    await App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(ServiceProvider)
                        .InsertAsync(log);
                }
            }

            if (errors.Count <= 0 && results.Count <= 0)
            {
                return "没可推送的数据";
            }

            // Errors are joined by line breaks and results by commas, and the two strings are put
            // together with no separator between them.
            return string.Join("\r\n", errors) + string.Join(",", results);
        }
    }

    /// <summary>
    /// Builds login info from the admin user's ERP settings, with Extra1 and Extra2 used as AppId
    /// and AppSecret. The callback passed to GetClient does nothing.
    /// </summary>
    private K3CloudWebApiClient GetK3CloudWebApiClient(SysUser user)
    {
        var svc = App.GetService<K3CloudAccountService>(ServiceProvider);
        var erpSetting = svc.GetErpSettingWithUser(user);
        return K3CloudWebApiClientManager.GetClient(
            new LoginInfo()
            {
                Url = erpSetting.ServerUrl,
                AccountNumber = erpSetting.AccountId,
                UserName = erpSetting.DefUserName,
                Password = erpSetting.DefPassword,
                AppId = erpSetting.Extra1,
                AppSecret = erpSetting.Extra2
            }, args =>
            {
            });
    }

    /// <summary>
    /// Keys must match exactly, including case, so a process name other than these three fails the
    /// log.
    /// </summary>
    private string Get检测工序(string processName)
    {
        return processName switch
        {
            "DaoTong" => "B",
            "QiMi" => "A",
            "Ccd" => "C",
            _ => throw Oops.Bah($"没有定义的[{processName}]检测工序")
        };
    }

    /// <summary>
    /// Uses the same exact keys as Get检测工序 and throws for any other name.
    /// </summary>
    private string Get检测类型(string processName)
    {
        return processName switch
        {
            "DaoTong" => "4",
            "QiMi" => "3",
            "Ccd" => "1",
            _ => throw Oops.Bah($"没有定义的[{processName}]检测类型")
        };
    }

    /// <summary>
    /// The suffix goes into FBillNo, so one barcode gives a different bill number for each process.
    /// </summary>
    private string Get单据编号后缀(string processName)
    {
        return processName switch
        {
            "DaoTong" => "02",
            "QiMi" => "00",
            "Ccd" => "05",
            _ => throw Oops.Bah($"没有定义的[{processName}]单据编号后缀")
        };
    }
}

/// <summary>
/// Returned by ZfGetDetail: a log plus the images whose ProcessRecordLogId matches it.
/// </summary>
public class ProcessRecordLogInfo : ProcessRecordLog
{
    public List<ProcessRecordImage> Images { get; set; }
}

/// <summary>
/// Result of ZfGetDetail: the record and its logs, each log already carrying its images.
/// </summary>
public class ZfDetailInfo
{
    public ProcessRecord ProcessRecord { get; set; }

    public List<ProcessRecordLogInfo> ProcessRecordLogInfos { get; set; }
}

/// <summary>
/// The Lannolia version of ProcessRecordLogInfo, filled by LannoliaGetDetail.
/// </summary>
public class LannoliaProcessRecordLogInfo : LannoliaProcessRecordLog
{
    public List<LannoliaProcessRecordImage> Images { get; set; }
}
