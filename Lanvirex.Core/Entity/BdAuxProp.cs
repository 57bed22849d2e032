namespace Lanvirex.Core.Entity;

public class BdAuxProp : BdEntityBase
{
}
