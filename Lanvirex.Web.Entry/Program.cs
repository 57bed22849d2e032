// The start: runs the web host with the program's AppStartup classes (Admin.NET.Core's and src/Startup.cs), found by Furion's Inject.
var app = WebApplication.CreateBuilder(args).Inject().Build();
app.Run();

/// <summary>Named so that tests can start the host with WebApplicationFactory&lt;Program&gt;.</summary>
public partial class Program { }
