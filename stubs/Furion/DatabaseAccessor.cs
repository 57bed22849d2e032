// Stand-in for Furion's unit of work: [UnitOfWork] runs the action inside a store transaction through IUnitOfWork.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.DatabaseAccessor
{
    /// <summary>The store's side of [UnitOfWork]; implemented by the framework above Furion (Admin.NET.Core).</summary>
    public interface IUnitOfWork
    {
        void BeginTransaction(FilterContext context, UnitOfWorkAttribute unitOfWork);
        void CommitTransaction(FilterContext resultContext, UnitOfWorkAttribute unitOfWork);
        void RollbackTransaction(FilterContext resultContext, UnitOfWorkAttribute unitOfWork);
        void OnCompleted(FilterContext context, FilterContext resultContext);
    }
}

// Furion keeps the attribute where the controllers' usings already reach it.
namespace Microsoft.AspNetCore.Mvc
{
    using Furion.DatabaseAccessor;

    /// <summary>Begins a transaction before the action, commits it when the action succeeds, rolls it back when it throws.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class UnitOfWorkAttribute : Attribute, IAsyncActionFilter, IOrderedFilter
    {
        public int Order => 9999;

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var uow = context.HttpContext.RequestServices.GetService<IUnitOfWork>();
            if (uow == null) { await next(); return; }
            uow.BeginTransaction(context, this);
            ActionExecutedContext result = null;
            try
            {
                result = await next();
                if (result.Exception != null && !result.ExceptionHandled) uow.RollbackTransaction(result, this);
                else uow.CommitTransaction(result, this);
            }
            catch
            {
                uow.RollbackTransaction(result ?? (FilterContext)context, this);
                throw;
            }
            finally
            {
                uow.OnCompleted(context, result);
            }
        }
    }
}
