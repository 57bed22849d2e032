/*
 * Supplies the print data for packages of a sales delivery notice: the BarPackage rows with the
 * requested ids, plus one label per non-navigation column, taken from its description or, when
 * that is empty, from the property name.
 */
namespace Lanvirex.Application.Erp.IReports;

/// <summary>
/// 销售发货通知单装箱的打印数据：按包装Id取包装(BarPackage)，列别名取列描述
/// </summary>
public class PackageK3CloudSalDeliveryNoticeIReportData(SqlSugarRepository<BarPackage> rep) : IReportData, ITransient
{
    public List<object> GetReportData(StringIdsInput input)
    {
        // Ids arrive as strings, and Convert.ToInt64 throws on any that is not numeric.
        var ids = input.Ids.Select(u => Convert.ToInt64(u)).ToList();
        return rep.AsQueryable().Where(u => ids.Contains(u.Id)).ToList().Cast<object>().ToList();
    }

    public IDictionary<string, object> GetReportDataColAlias() =>
        rep.Context.EntityMaintenance.GetEntityInfo(typeof(BarPackage)).Columns.Where(u => u.Navigat == null)
            .ToDictionary(u => u.PropertyName, u => (object)(string.IsNullOrEmpty(u.ColumnDescription) ? u.PropertyName : u.ColumnDescription));
}
