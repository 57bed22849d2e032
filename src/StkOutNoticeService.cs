namespace Lanvirex.Application;

public class StkOutNoticeService
{
    public void RefreshStatus(List<long> srcBillIds) => throw new NotImplementedException();
}
