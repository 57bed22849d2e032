using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_JJ;

/// <summary>
/// Link of the JJ out-notice model (PdaLocalBillStkOutNotice_StkOutStock_JJModel): the out-notice link under the model's key.
/// </summary>
public class LocalBillLinkStkOutNotice_StkOutStock_JJ : StkOutNotice_StkOutStock.LocalBillLinkStkOutNotice_StkOutStock
{
    public override string Key { get; set; } = "StkOutNotice_StkOutStock_JJ";
}
