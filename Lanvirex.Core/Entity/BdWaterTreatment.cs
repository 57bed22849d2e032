namespace Lanvirex.Core.Entity;

public class BdWaterTreatment : BdEntityBase
{
}
