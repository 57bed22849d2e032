/*
 * Wires the application into the host. ConfigureServices registers the code-page encodings,
 * cookie-based report session authentication, seed data for several modules, one shared
 * OPCUAClient and larger form limits. Configure then adds the report, Harmony, PDA proxy,
 * bar-model and OPC proxy middleware in that order, and initialises the entity type names.
 */
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.SeedData;
using Lanvirex.Application.Service.Plc;

namespace Lanvirex.Application;

public class Startup : AppStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
        // GB2312 replies of the laser engraver (ProjLaserPrintService) need the code-page encodings.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        services.AddAuthentication().AddReportSessionAuth(options =>
        {
            options.CookieName = "report_session_id";
        });

        services.AddCustomSeedData();

        services.AddStkCustomSeedData();

        services.AddMesCustomSeedData();

        services.AddQmCustomSeedData(); 
        
        services.AddApsCustomSeedData();

        services.AddSingleton<OPCUAClient>();

        services.Configure<Microsoft.AspNetCore.Http.Features.FormOptions>(options => {
            // Each form value may be up to 50 MiB (10 × 1024 × 1024 × 5 = 52,428,800 bytes), and a
            // form may hold up to 10,000 values.
            options.ValueLengthLimit = 10 * 1024 * 1024 * 5;
            options.ValueCountLimit = 10000; 
        });
    }

     
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
 
        app.UseStiReportSetting();

        app.UseHarmony();

        app.UsePdaProxy();

        app.UseBarModels();

        app.UseOpcProxy();

        SqlSugarExtension.InitEntityTypeNames();
    }
}
