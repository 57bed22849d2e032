using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class PdaCloudSourceBillModel
{
    public virtual List<string> HeadSelect { get; set; }
    public virtual List<string> DetailSelect { get; set; }
    protected virtual string SourceFormId { get; set; }
    protected virtual string TargetFormId { get; set; }
    protected virtual string RuleId { get; set; }
    protected virtual string SourceFormOrgIdFieldKey { get; set; }
    public virtual List<string> FilterFieldKeys { get; set; }
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table) => throw new NotImplementedException();
    public object GetSourceHeadForBillNo(long tranId, object arg2) => throw new NotImplementedException();
    public object GetSourceDetailForId(long tranId, object arg2) => throw new NotImplementedException();
    public PdaCloudSourceBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) { }
}
