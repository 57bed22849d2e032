using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Contract;

public class BdBarcodeBuildInput
{
    public List<object> Barcodes { get; set; }
    public bool IsStrictControlMadeQty { get; set; }
}
