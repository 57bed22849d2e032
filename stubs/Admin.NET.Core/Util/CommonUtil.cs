// Stand-in for Admin.NET.Core: small helpers the program calls.
namespace Admin.NET.Core;

public static class CommonUtil
{
    /// <summary>Scheme, host and base path of the current request ("" outside a request).</summary>
    public static string GetLocalhost()
    {
        var request = App.HttpContext?.Request;
        return request == null ? "" : $"{request.Scheme}://{request.Host}{request.PathBase}";
    }
}
