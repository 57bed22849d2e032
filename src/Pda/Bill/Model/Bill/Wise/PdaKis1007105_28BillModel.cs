/*
 * Reuses the Wise 1007105_28 model under the key Kis_1007105_28, and maps only the lookup key
 * 1007105_28 to its Kis_ form.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

public class PdaKis1007105_28BillModel : PdaWise1007105_28BillModel
{
    public PdaKis1007105_28BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "Kis_1007105_28";

    protected override string HandleLookupKey(string lookupKey)
    {
        if (lookupKey == "1007105_28") return "Kis_" + lookupKey;
        return base.HandleLookupKey(lookupKey);
    }
}
