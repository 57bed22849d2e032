using Admin.NET.Core;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class K3CloudBaseService<T>
{
    public virtual Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(T input) => throw new NotImplementedException();
    protected virtual void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode) => throw new NotImplementedException();
    protected virtual Task<long> Build(List<BarBarcode> barcodes) => throw new NotImplementedException();
    public K3CloudBaseService() { }
    protected Task<SqlSugarPagedList<Dictionary<string, object>>> ComboIdsQuery(QueryBillParam queryParam, List<ErpComboId> comboIds, string arg3, string arg4) => throw new NotImplementedException();
    protected QueryOrder GetOrderBy(T input, List<string> fieldKeys) => throw new NotImplementedException();
    protected Task<SqlSugarPagedList<Dictionary<string, object>>> PageQuery(QueryBillParam queryParam, string arg2, string arg3) => throw new NotImplementedException();
    protected Task FillMadeCountAsync(IEnumerable<Dictionary<string, object>> items, string arg2, Func<object, object> arg3, Func<object, object> arg4) => throw new NotImplementedException();
    public K3CloudBaseService(IServiceProvider serviceProvider) { }
    public void CheckBarcodeOverQty(List<BarBarcode> buildBars) => throw new NotImplementedException();
    protected void AddOrgFilterByUser(QueryBillParam queryBillParam, string arg2) => throw new NotImplementedException();
    protected IEnumerable<object> CheckPackageOverQty(List<BarBarcode> barcodes) => throw new NotImplementedException();
    protected long CurUserId { get; set; }
    protected string CurUserName { get; set; }
    public Task PageQueryHeadAsync(T arg1) => throw new NotImplementedException();
    protected IEnumerable<object> CreateNewBarcodes(Dictionary<string, dynamic> row, decimal boxQty, decimal qtyPerPackage) => throw new NotImplementedException();
    protected void FillBarcodeCodeRuleDefaultValue(object barcodeCodeRules, object barcode) => throw new NotImplementedException();
    protected void AfterBarcodeGeneric(BarBarcode barcode) => throw new NotImplementedException();
    protected string BarBarcodeErrorCode { get; set; }
    protected string PackageStatus { get; set; }
    public object NewBarcodeAsync(ErpNewBarcodeInput arg1) => throw new NotImplementedException();
}
