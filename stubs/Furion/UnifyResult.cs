// Stand-in for Furion's unify result: one provider (IUnifyResultProvider) wraps every result and error in the envelope.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Furion.FriendlyException;

namespace Furion.UnifyResult
{

    /// <summary>Builds the envelope; implemented by the framework above Furion (Admin.NET.Core's AdminResultProvider).</summary>
    public interface IUnifyResultProvider
    {
        IActionResult OnSucceeded(ActionExecutedContext context, object data);
        IActionResult OnException(ExceptionContext context, ExceptionMetadata metadata);
        IActionResult OnValidateFailed(ActionExecutingContext context, ValidationMetadata metadata);
    }

    /// <summary>What is known of a failed request.</summary>
    public sealed class ExceptionMetadata
    {
        public int StatusCode { get; set; }
        public object ErrorCode { get; set; }
        public object OriginErrorCode { get; set; }
        /// <summary>The message shown to the caller.</summary>
        public object Errors { get; set; }
        public object Data { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>What is known of a request whose input failed validation.</summary>
    public sealed class ValidationMetadata
    {
        /// <summary>Field name to its messages.</summary>
        public Dictionary<string, string[]> ValidationResult { get; set; }
        /// <summary>All messages joined.</summary>
        public string Message { get; set; }
        public ModelStateDictionary ModelState { get; set; }
    }

    /// <summary>Per-request state of the unify result.</summary>
    public static class UnifyContext
    {
        private const string ExtrasKey = "UNIFY_RESULT_EXTRAS";

        /// <summary>Puts extra data in the envelope of the current response.</summary>
        public static void Fill(object extras)
        {
            var items = App.HttpContext?.Items;
            if (items != null) items[ExtrasKey] = extras;
        }

        /// <summary>Takes the extra data filled in this request.</summary>
        public static object Take() => App.HttpContext?.Items.TryGetValue(ExtrasKey, out var v) == true ? v : null;

        /// <summary>Whether the action is left out of the envelope (no provider, [NonUnify], or a file/stream/raw result).</summary>
        public static bool CheckNonUnify(HttpContext http, ActionDescriptor action, out IUnifyResultProvider provider)
        {
            provider = http.RequestServices.GetService<IUnifyResultProvider>();
            if (provider == null || action is not ControllerActionDescriptor d) return true;
            return d.MethodInfo.IsDefined(typeof(NonUnifyAttribute), true) || d.ControllerTypeInfo.IsDefined(typeof(NonUnifyAttribute), true);
        }

        /// <summary>Turns an exception into what the envelope reports.</summary>
        public static ExceptionMetadata GetExceptionMetadata(Exception ex)
        {
            while (ex is System.Reflection.TargetInvocationException or AggregateException && ex.InnerException != null) ex = ex.InnerException;
            if (ex is AppFriendlyException fe)
                return new ExceptionMetadata { StatusCode = fe.StatusCode, ErrorCode = fe.ErrorCode, OriginErrorCode = fe.OriginErrorCode, Errors = fe.ErrorMessage, Data = fe.Data, Exception = ex };
            return new ExceptionMetadata { StatusCode = StatusCodes.Status500InternalServerError, Errors = ex.Message, Exception = ex };
        }
    }

    /// <summary>Validates the input and wraps the result of every unified action.</summary>
    internal sealed class UnifyResultFilter : IAsyncActionFilter, IOrderedFilter
    {
        public int Order => 8888;

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var nonUnify = UnifyContext.CheckNonUnify(context.HttpContext, context.ActionDescriptor, out var provider);
            if (!context.ModelState.IsValid && context.ActionDescriptor is ControllerActionDescriptor)
            {
                var errors = context.ModelState.Where(e => e.Value.Errors.Count > 0)
                    .ToDictionary(e => e.Key, e => e.Value.Errors.Select(x => string.IsNullOrEmpty(x.ErrorMessage) ? x.Exception?.Message : x.ErrorMessage).ToArray());
                var meta = new ValidationMetadata { ValidationResult = errors, ModelState = context.ModelState, Message = string.Join("; ", errors.SelectMany(e => e.Value)) };
                context.Result = nonUnify ? new BadRequestObjectResult(context.ModelState) : provider.OnValidateFailed(context, meta);
                return;
            }
            var executed = await next();
            // A response already written (e.g. an event stream) stays as it is.
            if (nonUnify || executed.Exception != null || context.HttpContext.Response.HasStarted) return;
            // Files, streams, redirects and the like go out as they are.
            if (executed.Result is ObjectResult o) executed.Result = provider.OnSucceeded(executed, o.Value);
            else if (executed.Result is JsonResult j) executed.Result = provider.OnSucceeded(executed, j.Value);
            else if (executed.Result is EmptyResult or null) executed.Result = provider.OnSucceeded(executed, null);
        }
    }

    /// <summary>Turns the errors of unified actions into the envelope.</summary>
    internal sealed class UnifyExceptionFilter : IAsyncExceptionFilter, IOrderedFilter
    {
        public int Order => -9999;

        public Task OnExceptionAsync(ExceptionContext context)
        {
            if (context.ExceptionHandled) return Task.CompletedTask;
            var meta = UnifyContext.GetExceptionMetadata(context.Exception);
            if (meta.Exception is not AppFriendlyException)
                context.HttpContext.RequestServices.GetService<ILoggerFactory>()?
                    .CreateLogger("Furion.UnifyResult").LogError(meta.Exception, "{Message}", meta.Exception.Message);
            if (UnifyContext.CheckNonUnify(context.HttpContext, context.ActionDescriptor, out var provider)) return Task.CompletedTask;
            context.Result = provider.OnException(context, meta);
            context.ExceptionHandled = true;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AspNetCore.Mvc
{
    /// <summary>Leaves the action's result or error as it is.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class NonUnifyAttribute : Attribute { }
}
