namespace Lanvirex.Application;

public class StkTransferNoticeService
{
    public void RefreshStatus(List<long> srcBillIds) => throw new NotImplementedException();
}
