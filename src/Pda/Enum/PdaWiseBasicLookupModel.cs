using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Pda.Enum;

public class PdaWiseBasicLookupModel
{
    public virtual string LookupKey { get; set; }
    public virtual LookupType LookupType { get; set; }
    public virtual DataTable QueryBasicData(long tranId, string filter) => throw new NotImplementedException();
    public virtual DataTable GetBasicData(long tranId, string filter) => throw new NotImplementedException();
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table) => throw new NotImplementedException();
    public virtual DataTable QueryCustomData(long tranId, string filter) => throw new NotImplementedException();
    public PdaWiseBasicLookupModel(IServiceProvider serviceProvider) { }
}
