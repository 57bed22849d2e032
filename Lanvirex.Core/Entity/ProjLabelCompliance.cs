namespace Lanvirex.Core.Entity;

public class ProjLabelCompliance : BillEntityBase
{
}
