using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer;

public class LocalBillLinkStkTransfer
{
    public virtual string Key { get; set; }
    public virtual List<string> SourceBillTypes { get; set; }
    public virtual List<LocalBillLinkMapping> Mappings { get; set; }
    public virtual List<LocalBillLinkMapping> SubmitMappings { get; set; }
}
