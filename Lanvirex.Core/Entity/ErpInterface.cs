// SaveBill/CheckBill: stand-in for the K3 WISE ERP's bill save and audit (a host that is not rebuilt): the submitted bills
// are kept in memory by inner id, and the answers have the keys the callers read; QueryData reads the K3 WISE database.
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using SqlSugar;
using System.Data;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 金蝶K3 WISE接口：按 SQL 查询K3 WISE数据库；单据的保存与审核(SaveBill/CheckBill)为替身，见下
/// </summary>
public class ErpInterface : ITransient
{
    /// <summary>
    /// K3 WISE数据库连接的 ConfigId
    /// </summary>
    public const string ConfigId = "K3Wise";

    private static ISqlSugarClient Db
    {
        get
        {
            var tenant = App.GetService<ISqlSugarClient>().AsTenant();
            // 连接取 appsettings 的 ErpSetting:K3WiseConnectionString / K3WiseDbType(默认 SqlServer)
            if (!tenant.IsAnyConnection(ConfigId) && App.Configuration["ErpSetting:K3WiseConnectionString"] is { Length: > 0 } connectionString)
            {
                tenant.AddConnection(new ConnectionConfig
                {
                    ConfigId = ConfigId,
                    ConnectionString = connectionString,
                    DbType = System.Enum.TryParse<SqlSugar.DbType>(App.Configuration["ErpSetting:K3WiseDbType"], true, out var dbType) ? dbType : SqlSugar.DbType.SqlServer,
                    IsAutoCloseConnection = true,
                });
            }
            if (!tenant.IsAnyConnection(ConfigId)) throw Oops.Bah($"没有配置K3 WISE数据库连接(ErpSetting:K3WiseConnectionString)");
            return tenant.GetConnectionScope(ConfigId);
        }
    }

    /// <summary>
    /// 执行查询 SQL(值以 @参数 传入)，返回结果表
    /// </summary>
    public DataTable QueryData(string sql, params SugarParameter[] parameters) => Db.Ado.GetDataTable(sql, parameters);

    #region K3 WISE 单据保存、审核（替身）

    private static readonly Dictionary<int, (int TransType, string BillNo, int Rob, DataTable Bill, bool Checked)> Bills = new();
    private static int _lastInterId;

    /// <summary>
    /// 保存单据：保留提交的单据表，返回 ErrCode、Message、FInterId、FBillNo
    /// </summary>
    public Dictionary<string, object> SaveBill(string sourceKey, string destKey, int rob, DataTable submitTable)
    {
        if (submitTable == null || submitTable.Rows.Count == 0) return new() { ["ErrCode"] = 1, ["Message"] = "没有需要保存的单据数据" };
        if (!int.TryParse(destKey, out var transType)) return new() { ["ErrCode"] = 1, ["Message"] = $"单据类型 {destKey} 不存在" };
        lock (Bills)
        {
            var interId = ++_lastInterId;
            var billNo = $"{transType}-{interId:D6}";
            Bills[interId] = (transType, billNo, rob, submitTable.Copy(), false);
            return new() { ["ErrCode"] = 0, ["Message"] = $"单据 {billNo} 保存成功", ["FInterId"] = interId, ["FBillNo"] = billNo };
        }
    }

    /// <summary>
    /// 审核单据：返回 ReturnCode(0 成功)、ReturnString；单据类型与内码须是已保存的单据
    /// </summary>
    public Dictionary<string, object> CheckBill(int transType, int interId)
    {
        lock (Bills)
        {
            if (!Bills.TryGetValue(interId, out var bill) || bill.TransType != transType)
                return new() { ["ReturnCode"] = 1, ["ReturnString"] = $"单据(类型 {transType}，内码 {interId})不存在" };
            Bills[interId] = bill with { Checked = true };
            return new() { ["ReturnCode"] = 0, ["ReturnString"] = $"单据 {bill.BillNo} 审核成功" };
        }
    }

    #endregion
}
