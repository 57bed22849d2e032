namespace Lanvirex.Core.Enum;

public enum QmBarcodeRepairResult
{
    Approve,
    Concession,
    Rework,
    Scrap,
    合格,
}
