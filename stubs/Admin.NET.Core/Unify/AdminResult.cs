// Stand-in for Admin.NET.Core: the JSON envelope of every API result and error, and the Furion provider that builds it.
using Furion.JsonSerialization;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Admin.NET.Core;

/// <summary>The envelope: {code, type, message, result, extras, time}.</summary>
public class AdminResult<T>
{
    /// <summary>Status code (200 on success).</summary>
    public int Code { get; set; }

    /// <summary>"success" or "error".</summary>
    public string Type { get; set; }

    public string Message { get; set; }

    public T Result { get; set; }

    /// <summary>Extra data filled by UnifyContext.Fill.</summary>
    public object Extras { get; set; }

    public DateTime Time { get; set; }
}

/// <summary>Wraps results, errors and failed validations in AdminResult.</summary>
public class AdminResultProvider : IUnifyResultProvider
{
    public IActionResult OnSucceeded(ActionExecutedContext context, object data) =>
        Envelope(StatusCodes.Status200OK, true, data, "请求成功");

    public IActionResult OnException(ExceptionContext context, ExceptionMetadata metadata) =>
        Envelope(metadata.StatusCode, false, metadata.Data, metadata.Errors);

    public IActionResult OnValidateFailed(ActionExecutingContext context, ValidationMetadata metadata) =>
        Envelope(StatusCodes.Status400BadRequest, false, null, metadata.Message);

    private static IActionResult Envelope(int statusCode, bool succeeded, object data, object errors)
    {
        return new JsonResult(new AdminResult<object>
        {
            Code = statusCode,
            Type = succeeded ? "success" : "error",
            Message = errors is string text ? text : JSON.Serialize(errors),
            Result = data,
            Extras = UnifyContext.Take(),
            Time = DateTime.Now,
        })
        { StatusCode = statusCode };
    }
}
