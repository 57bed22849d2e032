// Stand-in for Furion's friendly exceptions: Oops builds AppFriendlyException from texts or error-code enums.
using System.Reflection;

namespace Furion.FriendlyException;

/// <summary>Marks an enum whose members are error codes.</summary>
[AttributeUsage(AttributeTargets.Enum)]
public sealed class ErrorCodeTypeAttribute : Attribute { }

/// <summary>The message template (string.Format) of one error code.</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class ErrorCodeItemMetadataAttribute : Attribute
{
    public ErrorCodeItemMetadataAttribute(string errorMessage, params object[] args) { ErrorMessage = errorMessage; Args = args; }
    public string ErrorMessage { get; set; }
    public object[] Args { get; set; }
    /// <summary>Code reported instead of the enum member's name.</summary>
    public object ErrorCode { get; set; }
    public int StatusCode { get; set; }
}

/// <summary>An error meant to be shown to the caller.</summary>
public class AppFriendlyException : Exception
{
    public AppFriendlyException() { }
    public AppFriendlyException(string message, object errorCode, Exception inner = null) : base(message, inner)
    {
        ErrorMessage = message; ErrorCode = OriginErrorCode = errorCode;
    }
    public object ErrorCode { get; set; }
    public object OriginErrorCode { get; set; }
    public object ErrorMessage { get; set; }
    public int StatusCode { get; set; } = 500;
    /// <summary>True for Oops.Bah: the caller's input or state is at fault.</summary>
    public bool ValidationException { get; set; }
    public new object Data { get; set; }
}

public static class AppFriendlyExceptionExtensions
{
    public static AppFriendlyException StatusCode(this AppFriendlyException ex, int statusCode = 500) { ex.StatusCode = statusCode; return ex; }
    public static AppFriendlyException WithData(this AppFriendlyException ex, object data) { ex.Data = data; return ex; }
}

/// <summary>Makes friendly exceptions: Oh for failures (500), Bah for bad input or state (400).</summary>
public static class Oops
{
    public static AppFriendlyException Oh(string errorMessage, params object[] args) => Make(null, errorMessage, args, 500, false);
    public static AppFriendlyException Oh(object errorCode, params object[] args) => Make(errorCode, null, args, 500, false);
    /// <summary>
    /// This stub ignores exceptionType, whereas Furion creates an exception of that type with the
    /// message and sets it as the inner exception.
    /// </summary>
    public static AppFriendlyException Oh(string errorMessage, Type exceptionType, params object[] args) => Make(null, errorMessage, args, 500, false);
    public static AppFriendlyException Bah(string errorMessage, params object[] args) => Make(null, errorMessage, args, 400, true);
    public static AppFriendlyException Bah(object errorCode, params object[] args) => Make(errorCode, null, args, 400, true);

    private static AppFriendlyException Make(object errorCode, string message, object[] args, int status, bool validation)
    {
        object code = errorCode;
        if (errorCode is Enum e)
        {
            var meta = e.GetType().GetField(e.ToString())?.GetCustomAttribute<ErrorCodeItemMetadataAttribute>();
            message = meta?.ErrorMessage ?? e.ToString();
            if ((args == null || args.Length == 0) && meta?.Args?.Length > 0) args = meta.Args;
            code = meta?.ErrorCode ?? e.ToString();
            if (meta?.StatusCode > 0) status = meta.StatusCode;
        }
        else if (errorCode != null) message = errorCode.ToString();
        message = Format(message, args);
        if (errorCode is Enum) message = $"[{code}] {message}";
        return new AppFriendlyException(message, code) { StatusCode = status, ValidationException = validation, OriginErrorCode = errorCode };
    }

    private static string Format(string text, object[] args)
    {
        if (text == null || args == null || args.Length == 0) return text;
        try { return string.Format(text, args); } catch (FormatException) { return text; }
    }
}
