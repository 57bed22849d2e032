/*
 * Base for push handlers that turn local bills into push objects and may write push results back
 * afterwards. Subclasses implement QueryLocalObject. They can build each object from a bill and
 * one entry with ToPushData, which fills fields by reflection. FillSourceBill then attaches the
 * source bill and source entry that each entry points to, using one query. QueryUserList and
 * QueryEmployeeList load users and bound employees for a batch of ids. Every query helper reads
 * through the shared Context.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 推送数据的查询与推送后回写：查询待推送的本地单据（每条分录一条推送数据），推送后按结果更新推送标志
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
public abstract class BasePushHandle<TLocalObject> where TLocalObject : EsBasePush
{
    protected BasePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context)
    {
        ServiceProvider = serviceProvider;
        Context = context;
    }

    /// <summary>
    /// 服务提供器
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 数据库上下文
    /// </summary>
    protected ISqlSugarClient Context { get; }

    /// <summary>
    /// 查询待推送的数据
    /// </summary>
    public abstract Task<List<TLocalObject>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null);

    /// <summary>
    /// 推送后更新本地单据的推送标志（同一次推送的数据属于同一张单据）
    /// </summary>
    public virtual Task UpdateFlag(List<TLocalObject> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        // The default does nothing, so flags change only in subclasses that override this.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 由单据与分录生成推送数据：Bill、Entry 为单据与分录，名为 Bill_Xxx、Entry_Xxx 的属性取单据、分录的同名导航属性 Xxx
    /// </summary>
    protected TLocalObject ToPushData(EntityBaseId bill, object entry, List<SysUser> users)
    {
        // The generic constraint does not demand new(), so a TLocalObject without a public
        // parameterless constructor fails here at runtime.
        var data = (TLocalObject)Activator.CreateInstance(typeof(TLocalObject))!;
        data.BillId = bill.Id.ToString();
        data.BillNo = EsPropertyHelper.Value(bill, "BillNo")?.ToString();
        // The value is read by reflection, so a bill without CreateUserId, or with a value that is
        // not a long, gives null and leaves CreateUser empty.
        var createUserId = EsPropertyHelper.Value(bill, "CreateUserId") as long?;
        // users must already hold the creator; when it is missing, CreateUser stays null.
        data.CreateUser = users.FirstOrDefault(u => u.Id == createUserId);
        foreach (var prop in typeof(TLocalObject).GetProperties().Where(u => u.CanWrite))
        {
            // The name prefix is cut off before the lookup: Bill_Customer reads the bill's
            // Customer and Entry_Qty reads the entry's Qty. Names such as BillId or BillNo fall to
            // null, so the values set above are kept.
            object value = prop.Name switch
            {
                "Bill" => bill,
                "Entry" => entry,
                _ when prop.Name.StartsWith("Bill_") => EsPropertyHelper.Value(bill, prop.Name[5..]),
                _ when prop.Name.StartsWith("Entry_") => EsPropertyHelper.Value(entry, prop.Name[6..]),
                _ => null,
            };
            // A null value or one of the wrong type is skipped, and the property keeps its
            // default.
            if (value != null && prop.PropertyType.IsInstanceOfType(value)) prop.SetValue(data, value);
        }
        return data;
    }

    /// <summary>
    /// 填入分录的源单：分录的 SrcBillKey 为源单实体名时，按 SrcBillId、SrcBillEntryId 取源单及其分录
    /// </summary>
    protected async Task FillSourceBill<TSrc, TSrcEntry>(List<TLocalObject> datas, Action<TLocalObject, TSrc, TSrcEntry> set)
        where TSrc : EntityBaseId, new() where TSrcEntry : class
    {
        // Only entries whose SrcBillKey equals TSrc's class name are kept. For example, TSrc
        // StkInNotice keeps entries with SrcBillKey "StkInNotice". Entries without a SrcBillId are
        // dropped.
        var links = datas.Select(d => (data: d, entry: EsPropertyHelper.Value(d, "Entry")))
            .Where(u => EsPropertyHelper.Value(u.entry, "SrcBillKey")?.ToString() == typeof(TSrc).Name)
            .Select(u => (u.data, billId: EsPropertyHelper.Value(u.entry, "SrcBillId") as long?, entryId: EsPropertyHelper.Value(u.entry, "SrcBillEntryId") as long?))
            .Where(u => u.billId.HasValue).ToList();
        // With no linked entries, no database query is made.
        if (links.Count == 0) return;
        var ids = links.Select(u => u.billId.Value).Distinct().ToList();
        // All distinct source ids are loaded in one query, not one query per entry.
        var srcBills = await Context.Queryable<TSrc>().IncludeNavCol(false).Where(u => ids.Contains(u.Id)).ToListAsync();
        foreach (var (data, billId, entryId) in links)
        {
            // When the source bill no longer exists, srcBill and srcEntry are null and set is
            // still called with them.
            var srcBill = srcBills.FirstOrDefault(u => u.Id == billId);
            // The source entry is matched on its EntryId against the entry's SrcBillEntryId.
            var srcEntry = (EsPropertyHelper.Value(srcBill, "Entries") as IEnumerable<TSrcEntry>)?
                .FirstOrDefault(u => EsPropertyHelper.Value(u, "EntryId") as long? == entryId);
            set(data, srcBill, srcEntry);
        }
    }

    /// <summary>
    /// 按用户 Id 查询用户
    /// </summary>
    protected async Task<List<SysUser>> QueryUserList(List<long> userIds)
    {
        // An empty id list returns an empty list without querying.
        if (userIds.Count == 0) return new List<SysUser>();
        return await Context.Queryable<SysUser>().Where(u => userIds.Contains(u.Id)).ToListAsync();
    }

    /// <summary>
    /// 按用户 Id 查询其绑定的员工
    /// </summary>
    protected async Task<List<BdEmployee>> QueryEmployeeList(List<long> userIds)
    {
        if (userIds.Count == 0) return new List<BdEmployee>();
        // Employees without a bound user are excluded. Several employees bound to the same user
        // are all returned.
        return await Context.Queryable<BdEmployee>().Where(u => u.BindUserId != null && userIds.Contains(u.BindUserId.Value)).ToListAsync();
    }
}
