using Lanvirex.Application;

namespace Lanvirex.Application.Pda.Scan.LocalBill.Proj;

public class NewBarcodeInput
{
    public List<ComboId> ComboIds { get; set; }
    public int PerQty { get; set; }
    public int TotalQty { get; set; }
}
