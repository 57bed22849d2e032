namespace Lanvirex.Core.Enum.Qm;

public enum QmInspectionReportBusinessType
{
    FREE,
    IQCTEST,
    IcIn,
}
