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
            // The OPC UA device is a stand-in (stubs/Opc.Ua) that keeps its node values in memory: preload them
            // from the settings ("OpcUa:Nodes": node id -> value).
            foreach (var node in App.Configuration.GetSection("OpcUa:Nodes").GetChildren())
                Opc.Ua.DeviceNodes.Set(node.Key, NodeValue(node.Value));

            //获取服务
            var service = App.RootServices.GetService<OpcFeedRecordOpService>();
            // Blocks application startup until the subscriptions exist; configs enabled later are
            // not subscribed until restart.
            service.Subscription().GetAwaiter().GetResult();
            return app;
        }
    }

    /// <summary>A setting's text as the device would give it: bool, integer, number or text.</summary>
    private static object NodeValue(string text) =>
        bool.TryParse(text, out var b) ? (object)b
        : int.TryParse(text, out var i) ? i
        : double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d
        : text;
}
