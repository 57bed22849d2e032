namespace Lanvirex.Core.Entity;

public class BdLiquor : BdEntityBase
{
}
