using Furion.DependencyInjection;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public class PdaCacheBaseService
{
    protected IServiceProvider _serviceProvider { get; set; }
    public PdaCacheBaseService(IServiceProvider serviceProvider, Func<string, ITransient, object> resolveNamed) { }
    protected string _resolveNamed { get; set; }
    public IPdaBasicLookupModel GetPdaBasicModel(object lookupKey) => throw new NotImplementedException();
    public void DeleteTempStore(long tranId) => throw new NotImplementedException();
}
