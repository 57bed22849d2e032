/*
 * Extends PdaShow with a cell extension object and a ProjPdaStkBatchAdjustInfo list, both created
 * empty, never null.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Proj.PdaStkBatchAdjust;

public class PdaStkBatchAdjustShow : PdaShow
{
    public ExtensionObject SourceCells = new();

    public List<ProjPdaStkBatchAdjustInfo> InvBatchAdjustInfos = new();
}
