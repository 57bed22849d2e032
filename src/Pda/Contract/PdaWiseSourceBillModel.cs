using System.Data;

namespace Lanvirex.Application.Pda.Contract;

public class PdaWiseSourceBillModel
{
    public virtual string LookupKey { get; set; }
    public virtual List<string> HeadSelect { get; set; }
    public virtual List<string> DetailSelect { get; set; }
    protected virtual string Form { get; set; }
    protected virtual string Where { get; set; }
    public virtual PdaBillLink BillLink { get; set; }
    public virtual DataTable QuerySourceHead(long tranId, string filter) => throw new NotImplementedException();
    public virtual DataTable GetSourceHeadForId(long tranId, string id) => throw new NotImplementedException();
    public virtual DataTable GetSourceHeadForBillNo(long tranId, string billNo) => throw new NotImplementedException();
    public virtual DataTable GetSourceDetailForIds(long tranId, List<string> ids) => throw new NotImplementedException();
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table) => throw new NotImplementedException();
    public PdaWiseSourceBillModel(IServiceProvider serviceProvider) { }
    protected string GetHeadSqlString(long tranId) => throw new NotImplementedException();
    protected string OrderBy { get; set; }
    protected string GetDetailSqlString(long tranId) => throw new NotImplementedException();
}
