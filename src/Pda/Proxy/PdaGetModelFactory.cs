/*
 * Returns the resolved model unchanged unless its concrete class derives from
 * PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>. In that case the local bill
 * configuration service writes the stored parameters and schema onto it.
 */
using Furion;
using Furion.DependencyInjection;
using Newtonsoft.Json;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.LocalBill;



namespace Lanvirex.Application.Pda.Proxy;

public class PdaGetModelFactory : ITransient, IPrivateDependency
{
    private IServiceProvider ServiceProvider { get; }

    public PdaGetModelFactory(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public IPdaModel GetPdaModel(IPdaModel model)
    {
        var modelType = model.GetType();

        if (modelType.IsClass && !modelType.IsAbstract && typeof(PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>).IsAssignableFrom(modelType))
        {
            // Blocks on the async call through .Result.
            return App.GetService<PdaLocalBillConfigService>(ServiceProvider).GetPdaModelExplain(model).Result;
        }

        return model;
    }
}
