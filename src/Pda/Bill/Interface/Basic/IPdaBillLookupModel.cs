using System.Data;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaBillLookupModel
{
    DataTable GetSourceHeadForId(long tranId, object sourceId);
    DataTable GetSourceDetailForIds(long tranId, List<string> arg2);
}
