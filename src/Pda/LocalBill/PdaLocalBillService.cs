/*
 * Registered as a transient, private dependency exposing GetLink(key).
 */
using Furion.DependencyInjection;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// PDA本地开单业务服务
/// </summary>
public class PdaLocalBillService : ITransient, IPrivateDependency
{
    public void GetLink(string key)
    {
        
    }
}
