/*
 * Gives the stock bill services shared plumbing: the constructor resolves the inventory, barcode
 * and external sync services, and derived services call SrcBillRefreshStatus from their audit
 * hooks. SrcBillRefreshStatus and GetSrcBillTypes take three delegates that read, from one bill,
 * its distinct upstream bill keys, the upstream ids under each key and its upstream task ids, then
 * dispatch on each key to a matching service or table. PushHandle loads a bill, refuses one
 * already pushed, picks a sync setting by entity type name and bill type, pushes it and commits
 * only when the push reports success.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application;

public abstract class StkBaseBillService<TEntity, TPageInputDto, TPageOutputDto> : BaseBillService<TEntity, TPageInputDto, TPageOutputDto> where TEntity : BillEntityBase, new() where TPageInputDto : BasePageInput where TPageOutputDto : class, new()
{
    protected StkInventoryService InventoryService { get; }

    protected BdBarcodeService BarcodeService { get; }

    protected ExternalSyncService ExternalSyncService { get; }

    protected StkBaseBillService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
        // GetService returns null for an unregistered type, and the null-forgiving operator only
        // silences the compiler, so a missing registration shows up as a null property when it is
        // first used.
        InventoryService = serviceProvider.GetService<StkInventoryService>()!;
        BarcodeService = serviceProvider.GetService<BdBarcodeService>()!;
        ExternalSyncService = serviceProvider.GetService<ExternalSyncService>()!;
    }

    /// <summary>
    /// 刷新上游单据状态
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="getSrcBillKeys"></param>
    /// <param name="getSrcBillIds"></param>
    /// <param name="getSrcTaskIds"></param>
    protected void SrcBillRefreshStatus(TEntity entity, Func<TEntity, List<string>> getSrcBillKeys, Func<TEntity, string, List<long>> getSrcBillIds, Func<TEntity, List<long>> getSrcTaskIds)
    {
        var srcBillKeys = getSrcBillKeys.Invoke(entity);

        // With no upstream keys nothing is resolved or refreshed, and that includes the tasks.
        if (srcBillKeys.Count == 0)
        {
            return;
        }

        // All five services are resolved on every call that gets this far, even when only one key
        // is present.
        var inNoticeService = App.GetService<StkInNoticeService>(ServiceProvider);
        var receiveService = App.GetService<StkReceiveService>(ServiceProvider);
        var outNoticeService = App.GetService<StkOutNoticeService>(ServiceProvider);
        var transferNoticeService = App.GetService<StkTransferNoticeService>(ServiceProvider);
        var taskService = App.GetService<StkTaskService>(ServiceProvider);

        foreach (var srcBillKey in srcBillKeys)
        {
            var srcBillIds = getSrcBillIds.Invoke(entity, srcBillKey);

            switch (srcBillKey)
            {
                case "StkInNotice":
                    inNoticeService.RefreshStatus(srcBillIds);
                    break;
                case "StkReceive":
                    receiveService.RefreshStatus(srcBillIds);
                    break;
                case "StkOutNotice":
                    outNoticeService.RefreshStatus(srcBillIds);
                    break;
                case "StkTransferNotice":
                    transferNoticeService.RefreshStatus(srcBillIds);
                    break;
                // StkStockCount and ProjStockCycle are accepted but have no status to refresh
                // here; any other key throws, which stops the remaining keys and skips the task
                // refresh.
                case "StkStockCount":
                    break;
                case "ProjStockCycle":
                    break;
                default:
                    throw new NotImplementedException($"{srcBillKey} 上游单据刷新状态未实现");
            }
        }

        var srcTaskIds = getSrcTaskIds.Invoke(entity);

        // Tasks are refreshed after all upstream bills, and only when the bill names at least one.
        if (srcTaskIds.Count > 0)
        {
            taskService.RefreshStatus(srcTaskIds);
        }
    }

    /// <summary>
    /// 获取默认导入模型
    /// </summary>
    /// <returns></returns>
    protected override IImportModel GetImportModel()
    {
        return new StkDefaultImportModel();
    }

    /// <summary>
    /// 获取默认导出模型
    /// </summary>
    /// <returns></returns>
    protected override IExportModel GetExportModel()
    {
        return new StkDefaultExportModel();
    }

    /// <summary>
    /// 获取上游单据类型
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="getSrcBillKeys"></param>
    /// <param name="getSrcBillIds"></param>
    /// <param name="getSrcTaskIds"></param>
    /// <returns>key 上游单据 Id，Value 上游单据类型</returns>
    protected Dictionary<long, string> GetSrcBillTypes(TEntity entity, Func<TEntity, List<string>> getSrcBillKeys, Func<TEntity, string, List<long>> getSrcBillIds, Func<TEntity, List<long>> getSrcTaskIds)
    {
        // Ids from different keys share one dictionary, so if the same id comes back under two
        // keys, the later key's bill type wins.
        var result = new Dictionary<long, string>();

        var srcBillKeys = getSrcBillKeys.Invoke(entity);

        if (srcBillKeys.Count == 0)
        {
            return result;
        }

        foreach (var srcBillKey in srcBillKeys)
        {
            var srcBillIds = getSrcBillIds.Invoke(entity, srcBillKey);

            switch (srcBillKey)
            {
                case "StkInNotice":
                    Rep.Context.Queryable<StkInNotice>()
                    .Where(u => srcBillIds.Contains(u.Id))
                    .Select(u => new { u.Id, u.BillType })
                    .ToList()
                    .ForEach(u => { result[u.Id] = u.BillType; });
                    break;
                case "StkReceive":
                    Rep.Context.Queryable<StkReceive>()
                    .Where(u => srcBillIds.Contains(u.Id))
                    .Select(u => new { u.Id, u.BillType })
                    .ToList()
                    .ForEach(u => { result[u.Id] = u.BillType; });
                    break;
                case "StkOutNotice":
                    Rep.Context.Queryable<StkOutNotice>()
                    .Where(u => srcBillIds.Contains(u.Id))
                    .Select(u => new { u.Id, u.BillType })
                    .ToList()
                    .ForEach(u => { result[u.Id] = u.BillType; });
                    break;
                case "StkTransferNotice":
                    Rep.Context.Queryable<StkTransferNotice>()
                    .Where(u => srcBillIds.Contains(u.Id))
                    .Select(u => new { u.Id, u.BillType })
                    .ToList()
                    .ForEach(u => { result[u.Id] = u.BillType; });
                    break;
                case "StkStockCount":
                    Rep.Context.Queryable<StkStockCount>()
                    .Where(u => srcBillIds.Contains(u.Id))
                    .Select(u => new { u.Id, u.BillType })
                    .ToList()
                    .ForEach(u => { result[u.Id] = u.BillType; });
                    break;
                // ProjStockCycle ids never enter the result, while StkStockCount is queried here
                // although SrcBillRefreshStatus skips it.
                case "ProjStockCycle":
                    break;
                default:
                    throw new NotImplementedException($"{srcBillKey} 获取上游单据类型未实现");
            }
        }

        return result;
    }

    /// <summary>
    /// 推送处理
    /// </summary>
    protected EsSyncHandleResult PushHandle(long id, Func<TEntity, bool> getBillIsPushed, Func<TEntity, string> getBillType)
    {
        // A missing bill raises Base1000 with the id, and a bill the delegate reports as pushed
        // raises Proj1001 with its bill number; both happen before any transaction starts.
        var entity = Rep.GetFirst(u => u.Id == id);

        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, id);
        }

        if (getBillIsPushed(entity))
        {
            throw Oops.Bah(ProjErrorCode.Proj1001, entity.BillNo);
        }

        var billType = getBillType(entity);

        // A new transaction is begun only when the context is not already in one; leaving the
        // using block without Commit, as when the push throws, leaves it uncommitted.
        using var dbTransaction = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

        // Stays empty when no key matches, and the push is then still sent with an empty setting
        // number.
        string esType = "";

        // Keys are expected as three underscore-separated parts, the third being the bill type.
        // Example: for a StkReceive bill of type T1, key A_StkReceive_T1 contains _StkReceive and
        // splits into three parts whose third is T1, so its value becomes esType; the first
        // matching key in enumeration order wins.
        foreach (var item in ProjArgs.EsSyncs.Keys.Where(u => u.Contains("_" + entity.GetType().Name)).ToList())
        {
            string[] arr = item.Split("_");

            if (arr.Length == 3 && arr[2] == billType)
            {
                esType = ProjArgs.EsSyncs[item];
                break;
            }
        }

        // The async push is awaited synchronously and only its first result is used; First throws
        // if the push returns no results. The external system type is fixed.
        var push = ExternalSyncService.Push(new EsSyncPushInput2
        {
            BillNo = entity.BillNo,
            SettingNumber = esType,
            EsType = "K3Cloud"
        }).GetAwaiter().GetResult().First();

        // A failed push throws its message, so the transaction is never committed.
        if (push.Status != EsSyncHandleStatus.Success)
        {
            throw Oops.Bah(push.Message!);
        }

        dbTransaction.Commit();

        return push;
    }
}
