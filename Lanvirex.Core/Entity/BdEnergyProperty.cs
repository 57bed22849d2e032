namespace Lanvirex.Core.Entity;

public class BdEnergyProperty : BdEntityBase
{
}
