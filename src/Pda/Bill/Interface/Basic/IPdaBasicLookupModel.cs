using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaBasicLookupModel
{
    DataTable QueryBasicData(long tranId, string lookupValue);
    List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable dtLookup);
    DataTable GetBasicData(long tranId, string valueKey);
}
