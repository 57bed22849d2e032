using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public interface IReportData
{
    object GetReportData(SysReportTemplate report, StringIdsInput arg2);
    IDictionary<string, object> GetReportDataColAlias();
}
