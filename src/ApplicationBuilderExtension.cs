using HarmonyLib;
using Microsoft.AspNetCore.Builder;

namespace Lanvirex.Application;

/// <summary>The program's own steps of the request pipeline setup, called from Startup.Configure.</summary>
public static class ApplicationBuilderExtension
{
    /// <summary>Applies the Harmony patches ([HarmonyPatch] classes) of the application assembly.</summary>
    public static IApplicationBuilder UseHarmony(this IApplicationBuilder app)
    {
        new Harmony("Lanvirex.Application").PatchAll(typeof(ApplicationBuilderExtension).Assembly);
        return app;
    }

    /// <summary>
    /// Prepares the report renderer once at start: the fonts of the "fonts" folder are loaded here, since loading
    /// them while several reports render at once fails (see SysReportTemplateService.LoadFontFile).
    /// </summary>
    public static IApplicationBuilder UseStiReportSetting(this IApplicationBuilder app)
    {
        SysReportTemplateService.LoadFontFile();
        return app;
    }
}
