namespace Lanvirex.Application;

public class StkReceiveService
{
    public void RefreshStatus(List<long> srcBillIds) => throw new NotImplementedException();
}
