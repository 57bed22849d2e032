namespace Lanvirex.Core.Enum.Qm;

public enum QmInspectionReportStatus
{
    InventoryConfirmed,
    NoInventorConfirmed,
    Create,
}
