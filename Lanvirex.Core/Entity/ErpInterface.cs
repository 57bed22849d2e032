using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Mapster;
using SqlSugar;
using System.Data;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 金蝶K3 WISE接口：按 SQL 查询K3 WISE数据库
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
    /// 执行查询 SQL，返回结果表
    /// </summary>
    public DataTable QueryData(string sql) => Db.Ado.GetDataTable(sql);

    public TypeAdapterConfig SaveStockCount(bool arg1, DataTable submitTable) => throw new NotImplementedException();
    public TypeAdapterConfig ResetStockCount(string billId) => throw new NotImplementedException();
    public Dictionary<string, object> SaveBill(string sourceKey, string destKey, int rob, DataTable submitTable) => throw new NotImplementedException();
    public Dictionary<string, object> CheckBill(int arg1, int arg2) => throw new NotImplementedException();
}
