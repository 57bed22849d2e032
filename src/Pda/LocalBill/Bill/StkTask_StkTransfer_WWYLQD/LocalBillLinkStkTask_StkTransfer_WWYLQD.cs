/* *****************在此下面写逻辑***************** */

using System.Collections.Generic;
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_WWYLQD
{
    /// <summary>
    /// Reuses the stock-in-notice link to stock transfer unchanged, registering it under its own
    /// key and accepting only source bills of type "WWYLQD", with all other linking behaviour taken
    /// from the base class.
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_WWYLQD : Bill.StkInNotice_StkReceive.LocalBillLinkStkTask_StkTransfer
    {
        public override string Key { get; set; } = "StkTask_StkTransfer_WWYLQD";

        public override List<string> SourceBillTypes { get; set; } = new() { "WWYLQD" };
    }
}
