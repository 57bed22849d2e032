namespace Lanvirex.Core.Entity;

public class BdEnergyMedia : BdEntityBase
{
}
