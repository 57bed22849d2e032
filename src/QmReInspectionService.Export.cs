/*
 * Feeds the export by turning the numeric ids into strings for GetReportData and mapping each
 * dictionary row to QmReInspectionOutput.
 */
namespace Lanvirex.Application;

/// <summary>
/// 重检报告导出：按所选库存行取报表数据。
/// </summary>
public partial class QmReInspectionService
{
    private Task<List<object>> ExportHandleMethod(IdsInput input) =>
        Task.FromResult(GetReportData(new StringIdsInput { Ids = input.Ids.Select(u => u.ToString()).ToList() }));

    /// <summary>字典行转成报表输出行，返回导出用的行类型</summary>
    private static Type HandleDynamicReportDataColAlias(ref List<object> data)
    {
        // Each row must be an IDictionary<string, object>, or the cast throws.
        data = data.Select(u => (object)((IDictionary<string, object>)u).Adapt<QmReInspectionOutput>()).ToList();
        return typeof(QmReInspectionOutput);
    }
}
