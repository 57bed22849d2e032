using Admin.NET.Core;
using Lanvirex.Application.Model;
using SqlSugar;

namespace Lanvirex.Application;

public class LanvirexBaseQueryService<T>
{
    protected virtual void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query) => throw new NotImplementedException();
    protected virtual IQueryDefine GetQueryDefine() => throw new NotImplementedException();
    protected virtual List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos) => throw new NotImplementedException();
    protected virtual List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos) => throw new NotImplementedException();
    protected virtual List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos) => throw new NotImplementedException();
    protected virtual List<string> GetCustomQueryPageSelectFieldNames(CustomPageInput input, IDictionary<string, QueryColumnInfo> columnInfos) => throw new NotImplementedException();
    protected virtual void AfterCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugarPagedList<Dictionary<string, object>> result) => throw new NotImplementedException();
    protected virtual void BeforeCustomQueryPageBuildQueryable(CustomPageInput input) => throw new NotImplementedException();
    protected string FsqlClient { get; set; }
    protected string PrdBindMaterialBarcodeRecord { get; set; }
    public void RefreshStatus(object[] arg1) => throw new NotImplementedException();
    protected string BillStatus { get; set; }
    public string Rep { get; set; }
    public LanvirexBaseQueryService(IServiceProvider serviceProvider, SqlSugarRepository<T> rep) { }
    protected string _userManager { get; set; }
    protected string CloseMessage { get; set; }
    protected string BaseErrorCode { get; set; }
    protected string BdErrorCode { get; set; }
    protected string ObjectLinq { get; set; }
    protected string EntryEntityBase { get; set; }
    public Task CustomQueryPage(CustomPageInput arg1) => throw new NotImplementedException();
    public Task PageAsync(BarBarcodeCodeRuleInput arg1) => throw new NotImplementedException();
    public LanvirexBaseQueryService() { }
}
