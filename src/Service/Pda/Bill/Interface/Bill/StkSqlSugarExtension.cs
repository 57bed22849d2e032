using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public static class StkSqlSugarExtension
{
    public static object AddWarehouseFilter<TResult>(object context, ServiceProvider serviceProvider, Func<object, object> arg3) => throw new NotImplementedException();
    public static object AddWhAreaFilter<TResult>(object arg1, ServiceProvider serviceProvider, Func<object, object> arg3) => throw new NotImplementedException();
    public static object AddOwnerFilter<TResult>(object arg1, ServiceProvider serviceProvider, Func<object, object> arg3) => throw new NotImplementedException();
}
