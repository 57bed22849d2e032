namespace Lanvirex.Core.Entity;

public class StkTransferNotice : BillEntityBase
{
}
