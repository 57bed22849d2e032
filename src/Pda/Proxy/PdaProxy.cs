/*
 * Fills static registries once at startup from dependency injection. Every registered IPdaModel,
 * IPdaLookupModel, IPdaBillModel and IPdaScanBarcodeOperation is resolved in a temporary scope and
 * stored by its Key, or by LookupKey for lookup models. Other code reads these dictionaries
 * afterwards; for example, PdaDataCacheService checks PdaModels before resolving a model. They are
 * plain Dictionary instances, filled here and then only read by the code shown.
 */
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;


namespace Lanvirex.Application.Pda.Proxy;

[SuppressSniffer]
public static class PdaProxy
{
    /// <summary>
    /// 基础单PdaModel
    /// </summary>
    public static IDictionary<string, IPdaLookupModel> BasicModels = new Dictionary<string, IPdaLookupModel>();

    /// <summary>
    /// 常规单PdaModel
    /// </summary>
    public static IDictionary<string, IPdaBillModel> BillModels = new Dictionary<string, IPdaBillModel>();

    /// <summary>
    /// 全部PdaModel
    /// </summary>
    public static IDictionary<string, IPdaModel> PdaModels = new Dictionary<string, IPdaModel>();

    /// <summary>
    /// 扫码业务
    /// </summary>
    public static IDictionary<string, IPdaScanBarcodeOperation> ScanBarcodeOperations = new Dictionary<string, IPdaScanBarcodeOperation>();

    /// <summary>
    /// 使用Pda代理
    /// </summary>
    /// <param name="app"></param>
    /// <returns></returns>
    public static IApplicationBuilder UsePdaProxy(this IApplicationBuilder app)
    {
        // Instances kept in the registries outlive this scope; when the block exits the scope
        // disposes any IDisposable services it created.
        using (var scope = app.ApplicationServices.CreateScope())
        {
            ///实例化Pda模型实例
            foreach (IPdaModel item in scope.ServiceProvider.GetServices<IPdaModel>())
            {
                if (item != null)
                {
                    // Add throws on a duplicate key, so two registrations sharing a key, or a
                    // second call to UsePdaProxy, throw during startup.
                    PdaModels.Add(item.Key, item);
                }
            }

            ///实例化基础单模型实例
            foreach (IPdaLookupModel item in scope.ServiceProvider.GetServices<IPdaLookupModel>())
            {
                if (item != null)
                {
                    // Lookup models are keyed by LookupKey rather than Key.
                    BasicModels.Add(item.LookupKey, item);
                }
            }

            ///实例化单据模型实例
            foreach (IPdaBillModel item in scope.ServiceProvider.GetServices<IPdaBillModel>())
            {
                if (item != null)
                {
                    BillModels.Add(item.Key, item);
                }
            }

            ///实例化扫码业务实例
            foreach (IPdaScanBarcodeOperation item in scope.ServiceProvider.GetServices<IPdaScanBarcodeOperation>())
            {
                if (item != null)
                {
                    ScanBarcodeOperations.Add(item.Key, item);
                }
            }
        }
        // Returns the builder so further middleware calls can be chained.
        return app;
    }
}
