using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;

public static class ProjPdaCloudInventoryQueryHelper
{
    public static object GetScanHeadOrgId(long tranId, string modelKey, ServiceProvider serviceProvider) => throw new NotImplementedException();
}
