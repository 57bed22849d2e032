// Stand-in for Admin.NET.Core: the framework's startup, run before the program's own Startup; registers the store, cache, user, sign-in and JSON.
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Mapster;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Admin.NET.Core;

[AppStartup(int.MaxValue)]
public class Startup : AppStartup
{
    // A copied row or screen's cells (a Dictionary or ExtensionObject copied into its own type, e.g. ERP query rows) keeps its keys as they are ("FLot_Text", "empCardName"); set once, before any mapping.
    static Startup() => TypeAdapterConfig.GlobalSettings.When((src, dest, _) => src == dest && typeof(IDictionary<string, object>).IsAssignableFrom(src)).NameMatchingStrategy(NameMatchingStrategy.Exact);

    public void ConfigureServices(IServiceCollection services)
    {
        // Mapping by name ignores the naming convention, so camelCase request keys (JObject.Adapt<T>()) fill PascalCase members.
        TypeAdapterConfig.GlobalSettings.Default.NameMatchingStrategy(NameMatchingStrategy.Flexible);
        // A row (Dictionary) adapted into an object sets only the members it holds a value for: the object's initialised ones stay.
        TypeAdapterConfig.GlobalSettings.When((src, dest, _) => typeof(IDictionary<string, object>).IsAssignableFrom(src) && !typeof(System.Collections.IDictionary).IsAssignableFrom(dest)).IgnoreNullValues(true);
        var configuration = App.Configuration;
        services.Configure<DbConnectionOptions>(configuration.GetSection("DbConnection"));
        services.Configure<UploadOptions>(configuration.GetSection("Upload"));
        services.Configure<SignInUserOptions>(configuration.GetSection("SignInUser"));

        services.AddHttpContextAccessor();
        services.AddMemoryCache();
        services.TryAddSingleton<SysCacheService>();
        services.TryAddScoped<UserManager>();
        services.TryAddTransient<SysConfigService>();
        services.TryAddTransient<SysDictDataService>();
        services.TryAddTransient<SysDictTypeService>();
        services.TryAddTransient<SysFileService>();
        services.TryAddTransient<SysUserRoleService>();
        // Object storage (the OnceMi stand-in), set by the OSSProvider section.
        services.Configure<OnceMi.AspNetCore.OSS.OSSProviderOptions>(configuration.GetSection("OSSProvider"));
        services.TryAddSingleton<OnceMi.AspNetCore.OSS.IOSSServiceFactory, OnceMi.AspNetCore.OSS.OSSServiceFactory>();

        services.AddAuthentication(SignInStandInHandler.SchemeName)
            .AddScheme<AuthenticationSchemeOptions, SignInStandInHandler>(SignInStandInHandler.SchemeName, null);
        services.AddAuthorization();

        services.AddControllers().AddNewtonsoftJson(options =>
        {
            options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            options.SerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss";
            options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        });
        services.AddUnifyResult<AdminResultProvider>();

        // The store last: it creates the tables and writes the seed rows now, so that the program's
        // ConfigureServices (its seed code) finds them.
        services.AddSqlSugar();
        services.TryAddScoped<IUnitOfWork, SqlSugarUnitOfWork>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        // Uploaded files (SysFileService) are served from wwwroot.
        app.UseStaticFiles();
    }
}
