/*
 * Collects audited receipt bills of the subclass's types that are not yet pushed or whose push
 * failed, and turns each entry into a StkReceivePushData record. Each record is enriched with
 * creator users and its inbound notice source through FillSourceBill. After a push, UpdateFlag
 * marks the whole bill Full or Failed, so failed bills are queried again and Full ones are not.
 * StkReceivePushData pairs an entry with its bill, the base data they reference, and the source
 * notice.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 推送已审核的收货单：子类以 QueryBillTypes 选择单据类型，每条分录一条推送数据；推送后按结果更新单据的推送标志
/// </summary>
public abstract class StkReceivePushHandle : BasePushHandle<StkReceivePushData>
{
    protected StkReceivePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    /// <summary>
    /// 查询的单据类型
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    /// <summary>
    /// The bill-number filter applies only when the list is non-null and non-empty. ApproveTime
    /// bounds are inclusive, and either may be left open.
    /// </summary>
    public override async Task<List<StkReceivePushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        // 未推送与推送失败的单据
        var bills = await Context.Queryable<StkReceive>().IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.Audit)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.No || u.PushFlag == PushFlag.Failed)
            .WhereIF(queryBillNos is { Count: > 0 }, u => queryBillNos.Contains(u.BillNo))
            .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime)
            .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime)
            .ToListAsync();
        var users = await QueryUserList(bills.Where(u => u.CreateUserId.HasValue).Select(u => u.CreateUserId.Value).Distinct().ToList());
        // Produces one record per entry, so a bill with no entries yields no records.
        var datas = bills.SelectMany(u => u.Entries, (u, p) => ToPushData(u, p, users)).ToList();
        // The delegate stores the source notice header and entry in InNotice and InNoticeEntry.
        await FillSourceBill<StkInNotice, StkInNoticeEntry>(datas, (d, s, e) => { d.InNotice = s; d.InNoticeEntry = e; });
        return datas;
    }

    public override async Task UpdateFlag(List<StkReceivePushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
        // 同一次推送的数据属于同一张单据
        var billNo = localObjects[0].BillNo;
        // localObjects must be non-empty, because the first record's bill number selects the rows.
        // Every row with that number gets the flag.
        await Context.Updateable<StkReceive>()
            .SetColumns(u => new StkReceive { PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Full : PushFlag.Failed })
            .Where(u => u.BillNo == billNo)
            .ExecuteCommandAsync();
    }
}

/// <summary>
/// 收货单的一条分录及其单据、基础资料与源单（入库通知单）
/// </summary>
public class StkReceivePushData : EsBasePush
{
    /// <summary>
    /// InNotice and InNoticeEntry are set by the FillSourceBill delegate in QueryLocalObject.
    /// </summary>
    public StkInNotice InNotice { get; set; }
    public StkInNoticeEntry InNoticeEntry { get; set; }
    public StkReceive Bill { get; set; }
    /// <summary>
    /// Fields prefixed Bill_ hold base data referenced by the header.
    /// </summary>
    public BdWarehouse Bill_Warehouse { get; set; }
    public BdSupplier Bill_Supplier { get; set; }
    public BdDepartment Bill_Department { get; set; }
    public StkReceiveEntry Entry { get; set; }
    /// <summary>
    /// Fields prefixed Entry_ hold base data referenced by the entry.
    /// </summary>
    public BdMaterial Entry_Material { get; set; }
    public BdBatchFile Entry_BatchFile { get; set; }
    public BdWhArea Entry_WhArea { get; set; }
    public BdWhLoc Entry_WhLoc { get; set; }
    public BdUnit Entry_Unit { get; set; }
    public BdOwner Entry_Owner { get; set; }
    public BdAuxPropValue Entry_AuxPropValue { get; set; }
}
