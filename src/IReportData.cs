using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>Gives a report template its business objects: the rows of the ids and the captions of their columns.</summary>
public interface IReportData
{
    List<object> GetReportData(SysReportTemplate reportTemplate, StringIdsInput input) => GetReportData(input);
    /// <summary>The older form without the template; a class implements one of the two.</summary>
    List<object> GetReportData(StringIdsInput input) => GetReportData(null, input);
    IDictionary<string, object> GetReportDataColAlias();
}

/// <summary>Gives a report template its data as a DataSet.</summary>
public interface IReportDataSet
{
    DataSet GetReportDataSet(SysReportTemplate reportTemplate, StringIdsInput input);
}
