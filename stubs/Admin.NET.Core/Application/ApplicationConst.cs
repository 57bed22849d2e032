// Stand-in for Admin.NET.Core (namespace Admin.NET.Application): the API group name of the business services.
namespace Admin.NET.Application;

public class ApplicationConst
{
    /// <summary>API group of the business services.</summary>
    public const string GroupName = "Application";
}
