// Stand-in for Admin.NET.Core: [UnitOfWork] as a transaction of the shared SqlSugarScope.
using Furion.DatabaseAccessor;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Admin.NET.Core;

/// <summary>Begins, commits and rolls back the store's transaction around a [UnitOfWork] action.</summary>
public sealed class SqlSugarUnitOfWork : IUnitOfWork
{
    private readonly ITenant _tenant;

    public SqlSugarUnitOfWork(ISqlSugarClient db)
    {
        _tenant = db.AsTenant();
    }

    public void BeginTransaction(FilterContext context, UnitOfWorkAttribute unitOfWork) => _tenant.BeginTran();

    public void CommitTransaction(FilterContext resultContext, UnitOfWorkAttribute unitOfWork) => _tenant.CommitTran();

    public void RollbackTransaction(FilterContext resultContext, UnitOfWorkAttribute unitOfWork) => _tenant.RollbackTran();

    public void OnCompleted(FilterContext context, FilterContext resultContext)
    {
    }
}
