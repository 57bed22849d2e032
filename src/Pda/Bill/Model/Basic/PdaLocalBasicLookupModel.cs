using Admin.NET.Core;
using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic;

public class PdaLocalBasicLookupModel<T>
{
    public virtual string LookupKey { get; set; }
    public virtual DataTable QueryBasicData(long tranId, string filter) => throw new NotImplementedException();
    public virtual DataTable GetBasicData(long tranId, string filter) => throw new NotImplementedException();
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table) => throw new NotImplementedException();
    public virtual DataTable QueryCustomData(long tranId, string filter) => throw new NotImplementedException();
    public PdaLocalBasicLookupModel(IServiceProvider serviceProvider, SqlSugarRepository<T> rep) { }
}
