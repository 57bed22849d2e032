using Admin.NET.Core;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Service.Plc;
public static class OpcProxy
{
    public static IApplicationBuilder UseOpcProxy(this IApplicationBuilder app)
    {
        // The scope is not used; the service is taken from root services because it is a
        // singleton.
        using (app.ApplicationServices.CreateScope())
        {
            //获取服务
            var service = App.RootServices.GetService<OpcFeedRecordOpService>();
            // Blocks application startup until the subscriptions exist; configs enabled later are
            // not subscribed until restart.
            service.Subscription().GetAwaiter().GetResult();
            return app;
        }
    }
}
