// Stand-in for Admin.NET.Core: the entity base classes and the seed-data interface.
namespace Admin.NET.Core;

/// <summary>Entity with a 64-bit key (filled from YitIdHelper on insert when 0).</summary>
public abstract class EntityBaseId
{
    [SugarColumn(ColumnName = "Id", IsPrimaryKey = true, IsIdentity = false, ColumnDescription = "主键Id")]
    public virtual long Id { get; set; }
}

/// <summary>Entity with audit columns and soft delete.</summary>
public abstract class EntityBase : EntityBaseId, IDeletedFilter
{
    [SugarColumn(ColumnDescription = "创建时间", IsNullable = true, IsOnlyIgnoreUpdate = true)]
    public virtual DateTime? CreateTime { get; set; }

    [SugarColumn(ColumnDescription = "更新时间", IsNullable = true)]
    public virtual DateTime? UpdateTime { get; set; }

    [SugarColumn(ColumnDescription = "创建者Id", IsNullable = true, IsOnlyIgnoreUpdate = true)]
    public virtual long? CreateUserId { get; set; }

    [SugarColumn(ColumnDescription = "创建者姓名", Length = 64, IsNullable = true, IsOnlyIgnoreUpdate = true)]
    public virtual string CreateUserName { get; set; }

    [SugarColumn(ColumnDescription = "修改者Id", IsNullable = true)]
    public virtual long? UpdateUserId { get; set; }

    [SugarColumn(ColumnDescription = "修改者姓名", Length = 64, IsNullable = true)]
    public virtual string UpdateUserName { get; set; }

    [SugarColumn(ColumnDescription = "软删除")]
    public virtual bool IsDelete { get; set; } = false;
}

/// <summary>Entity of a tenant; updates leave its TenantId as stored.</summary>
public abstract class EntityTenant : EntityBase, ITenantIdFilter
{
    [SugarColumn(ColumnDescription = "租户Id", IsNullable = true, IsOnlyIgnoreUpdate = true)]
    public virtual long? TenantId { get; set; }
}

/// <summary>Rows with soft delete: the store's query filter hides IsDelete rows.</summary>
public interface IDeletedFilter
{
    bool IsDelete { get; set; }
}

/// <summary>Rows of a tenant: TenantId is filled on insert from the signed-in user.</summary>
public interface ITenantIdFilter
{
    long? TenantId { get; set; }
}

/// <summary>Seed rows of an entity, written at start when DbSettings.EnableInitDb is on.</summary>
public interface ISqlSugarEntitySeedData<TEntity> where TEntity : class, new()
{
    IEnumerable<TEntity> HasData();
}
