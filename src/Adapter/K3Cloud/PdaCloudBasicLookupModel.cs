using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class PdaCloudBasicLookupModel
{
    protected virtual string FormId { get; set; }
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table) => throw new NotImplementedException();
    protected virtual QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword) => throw new NotImplementedException();
    protected virtual QueryBillParam CreateGetBasicDataParam(long tranId, string id) => throw new NotImplementedException();
    protected virtual QueryBillParam CreateQueryCustomDataParam(long tranId, string filter) => throw new NotImplementedException();
    public virtual string LookupKey { get; set; }
    public PdaCloudBasicLookupModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) { }
    protected void GetScanHeadOrgId(long tranId, string arg2) => throw new NotImplementedException();
    protected object GetScanHeadBillType(long tranId) => throw new NotImplementedException();
}
