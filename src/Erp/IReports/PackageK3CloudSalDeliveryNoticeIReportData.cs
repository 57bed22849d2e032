namespace Lanvirex.Application.Erp.IReports;

public class PackageK3CloudSalDeliveryNoticeIReportData
{
}
