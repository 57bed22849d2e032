// Stand-in for Admin.NET's application constants: the API group name of business services.
namespace Admin.NET.Application;

public class ApplicationConst
{
    /// <summary>API group of the business services.</summary>
    public const string GroupName = "Application";
}
