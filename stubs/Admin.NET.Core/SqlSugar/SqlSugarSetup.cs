// Stand-in for Admin.NET.Core: registers the shared SqlSugarScope, fills audit columns, creates the tables (and the view v_stkInventory) and writes the seed rows.
using System.Collections;
using Microsoft.Extensions.Configuration;

namespace Admin.NET.Core;

public static class SqlSugarSetup
{
    /// <summary>The shared store (one SqlSugarScope over every connection config).</summary>
    public static SqlSugarScope Scope { get; private set; }

    /// <summary>The store's switch between connection configs.</summary>
    public static ITenant ITenant => Scope;

    /// <summary>
    /// Registers the store from the "DbConnection" settings and, for each config with
    /// DbSettings.EnableInitDb, creates the tables and writes the seed rows right away, so that
    /// later ConfigureServices code can already read and write them.
    /// </summary>
    public static void AddSqlSugar(this IServiceCollection services)
    {
        var options = App.Configuration.GetSection("DbConnection").Get<DbConnectionOptions>() ?? new DbConnectionOptions();
        if (!options.ConnectionConfigs.Any(u => u.ConfigId?.ToString() == SqlSugarConst.MainConfigId))
            throw new InvalidOperationException($"DbConnection:ConnectionConfigs has no config with ConfigId {SqlSugarConst.MainConfigId}.");
        options.ConnectionConfigs.ForEach(u => u.IsAutoCloseConnection = true);

        var configs = options.ConnectionConfigs.OrderBy(u => u.ConfigId?.ToString() == SqlSugarConst.MainConfigId ? 0 : 1).ToList();
        Scope = new SqlSugarScope(configs.Cast<ConnectionConfig>().ToList(), db =>
        {
            foreach (var config in configs)
                SetDbAop(db.GetConnectionScope(config.ConfigId), options.EnableConsoleSql);
        });
        services.AddSingleton(Scope);
        services.AddSingleton<ISqlSugarClient>(Scope);
        services.AddScoped(typeof(SqlSugarRepository<>));

        foreach (var config in configs.Where(u => u.DbSettings.EnableInitDb))
            InitDatabase(config);
    }

    /// <summary>
    /// The context a repository of the entity type works on: the tenant's own database when the
    /// signed-in user's tenant id names a connection config; the framework's Sys* tables stay in the main one.
    /// </summary>
    internal static ISqlSugarClient ContextFor(Type entityType)
    {
        if (entityType.Assembly == typeof(SqlSugarSetup).Assembly) return Scope;
        // an entity marked [Tenant(configId)] lives in the database of that config
        if (entityType.GetCustomAttributes(typeof(TenantAttribute), true).FirstOrDefault() is TenantAttribute { configId: { } configId } && Scope.IsAnyConnection(configId.ToString()))
            return Scope.GetConnectionScope(configId.ToString());
        var tenantId = App.User?.FindFirst(ClaimConst.TenantId)?.Value;
        if (!string.IsNullOrEmpty(tenantId) && tenantId != SqlSugarConst.MainConfigId && Scope.IsAnyConnection(tenantId))
            return Scope.GetConnectionScope(tenantId);
        return Scope;
    }

    /// <summary>Fills keys and audit columns on insert/update and hides soft-deleted rows.</summary>
    public static void SetDbAop(ISqlSugarClient db, bool enableConsoleSql)
    {
        if (enableConsoleSql)
            db.Aop.OnLogExecuting = (sql, pars) => Console.WriteLine(sql);

        db.Aop.DataExecuting = (oldValue, entityInfo) =>
        {
            var user = App.User;
            if (entityInfo.OperationType == DataFilterType.InsertByObject)
            {
                switch (entityInfo.PropertyName)
                {
                    case nameof(EntityBaseId.Id):
                        if (entityInfo.EntityColumnInfo.IsPrimarykey && oldValue is long id && id == 0)
                            entityInfo.SetValue(YitIdHelper.NextId());
                        break;
                    case nameof(EntityBase.CreateTime):
                        if (oldValue == null || (DateTime)oldValue == default)
                            entityInfo.SetValue(DateTime.Now);
                        break;
                    case nameof(EntityTenant.TenantId):
                        FillClaimId(entityInfo, oldValue, user, ClaimConst.TenantId);
                        break;
                    case nameof(EntityBase.CreateUserId):
                        FillClaimId(entityInfo, oldValue, user, ClaimConst.UserId);
                        break;
                    case nameof(EntityBase.CreateUserName):
                        if (string.IsNullOrEmpty(oldValue as string) && user?.FindFirst(ClaimConst.RealName) is { } name)
                            entityInfo.SetValue(name.Value);
                        break;
                }
            }
            else if (entityInfo.OperationType == DataFilterType.UpdateByObject)
            {
                switch (entityInfo.PropertyName)
                {
                    case nameof(EntityBase.UpdateTime):
                        entityInfo.SetValue(DateTime.Now);
                        break;
                    case nameof(EntityBase.UpdateUserId):
                        if (long.TryParse(user?.FindFirst(ClaimConst.UserId)?.Value, out var userId))
                            entityInfo.SetValue(userId);
                        break;
                    case nameof(EntityBase.UpdateUserName):
                        if (user?.FindFirst(ClaimConst.RealName) is { } name)
                            entityInfo.SetValue(name.Value);
                        break;
                }
            }
        };

        // Called again on a context that has it (per tenant, by background work): keep one.
        db.QueryFilter.Clear<IDeletedFilter>();
        db.QueryFilter.AddTableFilter<IDeletedFilter>(u => u.IsDelete == false);
    }

    private static void FillClaimId(DataFilterModel entityInfo, object oldValue, ClaimsPrincipal user, string claimType)
    {
        if ((oldValue == null || oldValue is long and 0) && long.TryParse(user?.FindFirst(claimType)?.Value, out var value))
            entityInfo.SetValue(value);
    }

    /// <summary>Creates the tables of every [SugarTable] entity of the program, the view v_stkInventory, and writes the seed rows.</summary>
    private static void InitDatabase(DbConnectionConfig config)
    {
        var db = Scope.GetConnectionScope(config.ConfigId);
        // The program's types (Admin.NET.Core, Lanvirex.Core, Lanvirex.Application, ...), as Furion found them.
        var types = App.EffectiveTypes.Where(u => u.IsClass && !u.IsAbstract && !u.IsGenericTypeDefinition).ToList();

        if (config.TableSettings.EnableInitTable)
        {
            db.CodeFirst.InitTables(types.Where(u => u.IsDefined(typeof(SugarTable), false)).ToArray());
            // the stock view that the program's SQL reads (the label comparison report)
            db.Ado.ExecuteCommand("CREATE VIEW IF NOT EXISTS v_stkInventory AS SELECT i.MaterialId, m.Number AS MaterialNumber, m.Name AS MaterialName, i.BatchNo, i.Qty FROM StkInventory i JOIN Bd_Material m ON m.Id = i.MaterialId");
        }

        if (!config.SeedSettings.EnableInitSeed) return;
        var insertRows = typeof(SqlSugarSetup).GetMethod(nameof(InsertSeedRows), BindingFlags.NonPublic | BindingFlags.Static);
        foreach (var seedType in types)
        {
            var seedInterfaces = seedType.GetInterfaces()
                .Where(u => u.IsGenericType && u.GetGenericTypeDefinition() == typeof(ISqlSugarEntitySeedData<>)).ToList();
            if (seedInterfaces.Count == 0) continue;
            var seed = Activator.CreateInstance(seedType);
            foreach (var seedInterface in seedInterfaces)
            {
                var rows = (IEnumerable)seedInterface.GetMethod(nameof(ISqlSugarEntitySeedData<object>.HasData))!.Invoke(seed, null);
                insertRows!.MakeGenericMethod(seedInterface.GetGenericArguments()[0]).Invoke(null, new object[] { db, rows });
            }
        }
    }

    /// <summary>Inserts the seed rows whose key is not in the table yet.</summary>
    private static void InsertSeedRows<T>(ISqlSugarClient db, IEnumerable rows) where T : class, new()
    {
        var list = rows?.Cast<T>().ToList() ?? new List<T>();
        if (list.Count == 0) return;
        db.Storageable(list).ToStorage().AsInsertable.ExecuteCommand();
    }
}
