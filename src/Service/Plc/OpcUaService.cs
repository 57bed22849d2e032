/*
 * Reads the enabled OPC UA nodes listed in the settings table, turns each returned value into a
 * typed OpcData row, passes the rows to the boolean and enum change handlers, and inserts them
 * into split tables. Before any database work, SetContext picks a tenant, signs in as that
 * tenant's system admin on the HTTP context and sets database AOP on each connection. The static
 * IsRun flag and the static last-value dictionaries are shared by every instance of this transient
 * service. UpdateRepairStatus counts repairs for the valve or pump linked to a node and flags it
 * once a threshold is reached.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Authorization;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using Opc.Ua;
using Yitter.IdGenerator;
using Admin.NET.Core;
using Opc.Ua.Client;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application.Service.Plc;

[ApiDescriptionSettings("OpcUa服务", Name = "OpcUa", Order = 100)]
public partial class OpcUaService(IServiceProvider serviceProvider, OPCUAClient opcClient) : IDynamicApiController, ITransient
{
    /// <summary>
    /// Resolved from the injected provider, not taken as a constructor parameter.
    /// </summary>
    private readonly ILogger<OpcUaService> _logger = App.GetService<ILogger<OpcUaService>>(serviceProvider);
    private readonly OPCUAClient _opcClient = opcClient;
    /// <summary>
    /// Static, so a new transient instance still sees a cycle started by another; GetOpcUaValues
    /// clears it in its finally block.
    /// </summary>
    private static bool IsRun { get; set; } = false;
    private IServiceProvider ServiceProvider { get; set; } = serviceProvider;
    /// <summary>
    /// Repository of OpcDataSetting rows; Change&lt;T&gt;() is used below to reach other tables
    /// through the same context.
    /// </summary>
    private SqlSugarRepository<OpcDataSetting> Rep { get; set; } = App.GetService<SqlSugarRepository<OpcDataSetting>>(serviceProvider); // OPC节点
    private IHttpContextAccessor HttpContextAccessor { get; } = App.GetService<IHttpContextAccessor>(serviceProvider);


    /// <summary>
    /// 后台周期读取服务
    /// </summary>
    [HttpGet("getOpcUaValues")]
    [AllowAnonymous]
    [UnitOfWork]
    public async Task GetOpcUaValues()
    {
        // A call that finds a cycle still running returns at once without reading or saving
        // anything.
        if (IsRun) return;
        IsRun = true;
        try
        {
            // Must run before the queries so the admin HttpContext and database AOP are in place.
            SetContext();
            // Only settings with IsForbid false are read; Number is the node id sent to the
            // client.
            var dataTypes = await Rep.AsQueryable()
                .Where(r => r.IsForbid == false)
                .Select(r => new
                {
                    r.Number,
                    r.DataType
                })
                .ToListAsync();

            var url = App.GetConfig<string>("OpcUa:Url");
            // 确保客户端已连接
            await _opcClient.ConnectAsync();

            // 读取数据
            List<string> nodeIds = dataTypes.Select(r => r.Number).ToList();
            // Each returned Key is matched back to a setting Number in the loop below.
            var values = await _opcClient.ReadMultipleNodesAsync(nodeIds);
            // 创建OpcData对象列表
            var dataList = new List<OpcData>();
            // One timestamp is shared by every row and both change handlers in this cycle.
            var now = DateTime.Now; // 使用统一时间戳
            foreach (var pair in values)
            {
                // First throws if a returned key matches no enabled setting; with duplicate
                // Numbers, the first setting's type is used.
                var dataType = dataTypes.First(x => x.Number == pair.Key).DataType;
                // Only the column matching DataType is filled, and a null or empty value leaves it
                // null; a NUMERIC value "12.5" gives NumericValue 12.5 with BooleanValue and
                // IntegerValue null, while StringValue always holds the text or "".
                var opcData = new OpcData
                {
                    Id = YitIdHelper.NextId(),             // ID  
                    Number = pair.Key,       // NodeId 用作节点编号                            
                    DataType = dataType, // 数据类型
                    StringValue = pair.Value?.ToString() ?? "", // 字符串值
                    NumericValue = string.IsNullOrEmpty(pair.Value?.ToString() ?? "") || dataType != OpcDataType.NUMERIC ? (decimal?)null : Convert.ToDecimal(pair.Value),
                    BooleanValue = string.IsNullOrEmpty(pair.Value?.ToString() ?? "") || dataType != OpcDataType.BOOL ? (bool?)null : Convert.ToBoolean(pair.Value),
                    IntegerValue = string.IsNullOrEmpty(pair.Value?.ToString() ?? "") || dataType != OpcDataType.ENUM ? (int?)null : Convert.ToInt32(pair.Value),
                    CollectTime = now,   // 数据采集时间
                    CreateTime = now,    // 创建时间（统一时间戳）
                };
                dataList.Add(opcData);
            }
            // The handlers run before the insert, so a failure in either one means no rows are
            // saved.
            await HandleBooleanValueChanges(dataList, now); // 传递统一时间戳
            await HandleEnumValueChanges(dataList, now); // 传递统一时间戳

            // SplitTable sends each row to the split table chosen for it.
            await Rep.RootContext.Insertable(dataList).SplitTable().ExecuteCommandAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            // Rethrown so the caller sees the failure; the finally block still clears IsRun.
            throw;
        }
        finally
        {
            IsRun = false;
        }
    }

    /// <summary>
    /// 通过节点编号读取某个节点的opc值
    /// </summary>
    [HttpGet("getOpcUaValue")]
    public async Task<object> GetOpcUaValue(string nodeId)
    {
        // Called outside the try, so a failed tenant lookup is not logged here.
        SetContext();
        try
        {
            await _opcClient.ConnectAsync();
            return await _opcClient.ReadNodeAsync(nodeId);

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message, ex);
            throw;
        }
    }


    /// <summary>
    /// 存储最后一次记录的Boolean值
    /// </summary>
    private static readonly ConcurrentDictionary<string, bool> LastBooleanValues = new ConcurrentDictionary<string, bool>();
    /// <summary>
    /// 存储最后一次记录的Enum值
    /// </summary>
    private static readonly ConcurrentDictionary<string, int> LastEnumValues = new ConcurrentDictionary<string, int>();

    /// <summary>
    /// 设置上下文
    /// </summary>
    /// <param name="tenantName"></param>
    private void SetContext(string tenantName = "")
    {
        // 通过租户名称获取租户信息
        var tenant = Rep.Change<SysTenant>().AsQueryable().LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
            .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
            .OrderBy(u => u.Id)
            .First();

        // Thrown with the requested name when no tenant matches; an empty name takes the tenant
        // with the lowest Id.
        if (tenant == null)
            throw Oops.Bah(EsErrorCode.Es1002, tenantName);

        // 通过租户Id获取管理员账号
        var adminUser = Rep.Change<SysUser>().AsQueryable().Filter(null, true)
            .First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);

        // 模拟租户管理员登录
        HttpContextAccessor.HttpContext = adminUser.ToHttpContext();

        // 切换独立租户数据库
        var multiTenantOption = App.GetOptions<DbConnectionOptions>();
        // Starts from the ConfigId of every configured connection.
        List<string?> tenantIds = multiTenantOption.ConnectionConfigs.Select(u => u.ConfigId.ToString()).ToList();

        // A tenant with its own database also gets its Id added as a connection id.
        if (tenant.TenantType == TenantTypeEnum.Db)
        {
            tenantIds.Add(tenant.Id.ToString());
        }

        // 循环切库，这里从其它非系统库执行
        foreach (var tenantId in tenantIds)
        {
            // A null id becomes an empty string before the scope lookup.
            SqlSugarSetup.SetDbAop(SqlSugarSetup.ITenant.GetConnectionScope(tenantId ?? ""), true);
        }
    }

    /// <summary>
    /// 检查是否需要报修并更新阀门或水泵状态
    /// </summary>
    /// <param name="number">节点编号</param>
    private async Task UpdateRepairStatus(string number)
    {
        //  通过编号 查特定节点关联的运维管理设备
        var node = await Rep.AsQueryable().Includes(x => x.Equipment).FirstAsync(x => x.Number == number);
        // A number with no setting row changes nothing.
        if (node == null)
            return;
        // The equipment's Number is the key used to find a valve first, then a pump.
        var equipmentType = node.Equipment?.Number;
        if (string.IsNullOrEmpty(equipmentType))
            return;
        // 检查是否为阀门或水泵
        var valve = await Rep.Change<BdValve>().AsQueryable()
            .FirstAsync(v => v.Number == equipmentType);

        // The valve branch returns, so a pump with the same Number is not updated.
        if (valve != null)
        {
            // 处理阀门独立 换修逻辑
            valve.RepairCount++;
            // With RepairSwitchCount 3, the count goes from 2 to 3 and sets IsRepair; later calls
            // keep counting and set BeginRepairTime again.
            if (valve.RepairCount >= valve.RepairSwitchCount)
            {
                valve.IsRepair = true;
                valve.BeginRepairTime = DateTime.Now;
            }
            await Rep.Change<BdValve>().UpdateAsync(valve);
            return;
        }

        // 检查是否为阀门或水泵
        var pump= await Rep.Change<BdPump>().AsQueryable()
            .FirstAsync(p => p.Number == equipmentType);

        // Same counting as the valve branch, applied to a pump.
        if (pump != null)
        {
            // 处理水泵独立 换修逻辑
            pump.RepairCount++;
            if (pump.RepairCount >= pump.RepairSwitchCount)
            {
                pump.IsRepair = true;
                pump.BeginRepairTime = DateTime.Now;
            }
            await Rep.Change<BdPump>().UpdateAsync(pump);
        }
    }
}
