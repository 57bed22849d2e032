namespace Lanvirex.Core.Entity;

public class BdInstrument : BdEntityBase
{
}
