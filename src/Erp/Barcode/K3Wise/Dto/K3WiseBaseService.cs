using Admin.NET.Core;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Erp.Barcode.K3Wise.Dto;

public class K3WiseBaseService<T>
{
    public virtual Task<SqlSugarPagedList<Dictionary<string, dynamic>>> PageAsync(T input) => throw new NotImplementedException();
    protected virtual void NewBarcodeMapping(Dictionary<string, dynamic> billRow, BarBarcode barcode) => throw new NotImplementedException();
    public K3WiseBaseService(IServiceProvider serviceProvider) { }
    protected string? GetOrderBy(T input) => throw new NotImplementedException();
    protected SqlSugarPagedList<Dictionary<string, object>> PageQuery(string tableName, object orderByStr, object pageSize, object page) => throw new NotImplementedException();
    protected Task FillMadeCountAsync(object items, string arg2, Func<object, object> arg3, Func<object, object> arg4) => throw new NotImplementedException();
}
