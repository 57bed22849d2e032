/*
 * At startup, adds each registered IBarModel that derives from BaseBarModel to
 * BarModelManageService, keyed by its class name.
 */
using Microsoft.AspNetCore.Builder;

namespace Lanvirex.Application;

/// <summary>
/// 代码定义的条码模型（BaseBarModel 的子类，如 BarK3CloudPrdMoModel）在启动时以类名为 key 注册到 BarModelManageService，
/// BarModelController 按 key 取用，模型的 ModelServiceName（服务类名）指向其条码模型服务
/// </summary>
public static class BarModelSetup
{
    public static IApplicationBuilder UseBarModels(this IApplicationBuilder app)
    {
        // A temporary scope resolves the services outside any request and is disposed when the
        // method returns.
        using var scope = app.ApplicationServices.CreateScope();
        var barModelManageService = scope.ServiceProvider.GetRequiredService<BarModelManageService>();
        // IBarModel registrations that do not derive from BaseBarModel are skipped.
        foreach (var model in scope.ServiceProvider.GetServices<IBarModel>().OfType<BaseBarModel>())
        {
            barModelManageService.AddModel(model.GetType().Name, model);
        }
        return app;
    }
}
