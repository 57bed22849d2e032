/*
 * Receives inspection results and writes qualified and unqualified quantities onto the matching
 * inbound notice entries. Each request gets a transaction id that links one request log to its
 * result logs. Notices are grouped by purchase bill number, and their entries are updated inside a
 * unit of work that is committed only when every bill and detail has matched. Lookup failures are
 * logged as unsuccessful results and then thrown as exceptions.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.JsonSerialization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;
namespace Lanvirex.Application.Service.Proj;

/// <summary>
/// 检验单任务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "InspectionSheet", Order = 100)]
public class InspectionSheetService : IDynamicApiController, ITransient
{
    protected IServiceProvider ServiceProvider { get; }

    public InspectionSheetService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    /// <summary>
    /// 检验单接口
    /// </summary>
    [HttpPost("inspectionAdd")]
    [Authorize(AuthenticationSchemes = "Bearer,Signature")]
    public async Task InspectionAdd(Dto.InspectionAddInput input)
    {
        // One id links the request log to every result log written below.
        long tranId = YitIdHelper.NextId();

        EsSyncRequestLog log = new EsSyncRequestLog
        {
            Id = YitIdHelper.NextId(),
            RelateTranId = tranId,
            BeginTime = DateTime.Now,
            Param = JSON.Serialize(input),
            ServiceName = nameof(InspectionSheetService),
            MethodName = nameof(InspectionAdd)
        };

        // Logged before any lookup, so a record exists even when processing throws.
        WriteLog(log);
 
        var Rep = ServiceProvider.GetRequiredService<SqlSugarRepository<StkInNotice>>();
        // Passes true only when no ADO transaction is already open; the finally block disposes the
        // unit of work on every path.
        SugarUnitOfWork? uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        try
        {
            var errMsgs = new List<string>();
            // Each purchase bill is handled once; details A/1, A/2, B/1 give A, then B.
            var esBillNos = input.Details.Select(t => t.EsBillNo).Distinct().ToList();
            foreach (var item in esBillNos)
            {
                // IncludeNavCol loads the notice together with its Entries, so they can be
                // searched in memory below.
                var stkReceive = await Rep.AsQueryable().IncludeNavCol().Where(t => t.EsBillNo == item).FirstAsync();
                // A missing notice ends the whole request at once: the errors collected so far are
                // logged and thrown, and nothing is committed.
                if (stkReceive == null)
                {
                    errMsgs.Add($"单号：{item}，不存在");
                    
                    EsSyncRequestResLog resLog = new EsSyncRequestResLog
                    {
                        Id = YitIdHelper.NextId(),
                        RelateTranId = tranId,
                        EndTime = DateTime.Now,
                        Result = string.Join(",", errMsgs),
                        IsSuccess = false
                    };
                    WriteResLog(resLog);

                    throw new Exception(string.Join(",", errMsgs));
                }

                var ds = input.Details.FindAll(t => t.EsBillNo == item);
                foreach (var detail in ds)
                {
                    var material = await Rep.Change<BdMaterial>().AsQueryable().Where(t => t.Number == detail.MaterialNumber).FirstAsync();
                    if (material == null)
                    {
                        errMsgs.Add($"物料：{detail.MaterialNumber}，不存在");
                        // break skips only the remaining details of this bill; the loop goes on
                        // with the next bill number.
                        break;
                    }
                    // Matches on both material and Seq, so the same material on two lines is told
                    // apart by line number.
                    var entry = stkReceive.Entries.Find(t => t.MaterialId == material.Id && t.Seq == detail.Seq);
                    if (entry == null)
                    {
                        // This message names the inspection BillNo, not the purchase bill number.
                        errMsgs.Add($"单号：{input.BillNo}，物料：{detail.MaterialNumber}，不存在");
                        break;
                    }
                    entry.QtyQualified = detail.Qty;
                    entry.QtyUnqualified = detail.RefuseQty;
                }
                // Writes back every entry of the notice, including ones changed before a break;
                // the writes only last if the commit below runs.
                await Rep.Change<StkInNoticeEntry>().AsUpdateable(stkReceive.Entries).ExecuteCommandAsync();
            }

            // Any material or entry error rejects the whole request after the updates, so the
            // commit is skipped.
            if (errMsgs.Count > 0)
            {
                EsSyncRequestResLog resLog = new EsSyncRequestResLog
                {
                    Id = YitIdHelper.NextId(),
                    RelateTranId = tranId,
                    EndTime = DateTime.Now,
                    Result = string.Join(",", errMsgs),
                    IsSuccess = false
                };
                WriteResLog(resLog);

                throw new Exception(string.Join(",", errMsgs));
            }

            EsSyncRequestResLog resLog1= new EsSyncRequestResLog
            {
                Id = YitIdHelper.NextId(),
                RelateTranId = tranId,
                EndTime = DateTime.Now,
                Result = "",
                IsSuccess = true
            };
            WriteResLog(resLog1);

            // Reached only when no error was collected.
            uow?.Commit();
        }
        finally
        {
            if (uow != null)
            {
                uow.Dispose();
            }
        }
    }

    /// <summary>
    /// 写请求日志
    /// </summary>
    /// <param name="input"></param>
    [NonAction]
    public void WriteLog(EsSyncRequestLog input)
    {
        // Each log insert uses a new copy of a repository taken from the application container,
        // not from the injected provider.
        var rep = Furion.App.GetService<SqlSugarRepository<EsSyncRequestLog>>().CopyNew();
        rep.InsertAsync(input);
    }

    /// <summary>
    /// 写响应日志
    /// </summary>
    /// <param name="input"></param>
    [NonAction]
    public void WriteResLog(EsSyncRequestResLog input)
    {
        var rep = Furion.App.GetService<SqlSugarRepository<EsSyncRequestResLog>>().CopyNew();
        rep.InsertAsync(input);
    }
}
