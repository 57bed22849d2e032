using Lanvirex.Application.Pda.Base;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaModelBase<T1, T2>
{
    public virtual string Key { get; set; }
    public virtual Type DataType { get; set; }
    public virtual IPdaSchema BillSchema { get; set; }
    public virtual void Initialization() => throw new NotImplementedException();
    public virtual void RefreshShow(long tranId) => throw new NotImplementedException();
    public virtual void BillDataInitialization(IPdaData pdaData) => throw new NotImplementedException();
    public virtual Task FieldModify(long tranId, string fieldKey, string fieldValue) => throw new NotImplementedException();
    protected T2 GetPdaData(long tranId) => throw new NotImplementedException();
    protected object GetPdaShow(long tranId) => throw new NotImplementedException();
    protected string PackageStatus { get; set; }
    protected string DataCacheService { get; set; }
    public PdaModelBase(IServiceProvider serviceProvider) { }
}
