using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class BdBaseBarcodeBuildService
{
    public virtual List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds) => throw new NotImplementedException();
    public virtual void ReCalcMadeQty(string modelKey, List<ComboId> comboIds) => throw new NotImplementedException();
    public virtual List<(ComboId Item1, decimal Item2)> GetCanMakeQty(string modelKey, List<ComboId> comboIds) => throw new NotImplementedException();
    public virtual List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds, bool? isMultiQty) => throw new NotImplementedException();
    public BdBaseBarcodeBuildService(IServiceProvider serviceProvider) { }
    protected object GetBarcodeMadeQty(string modelKey, List<ComboId> comboIds) => throw new NotImplementedException();
}
