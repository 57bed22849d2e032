namespace Lanvirex.Core.Entity;

public class ProjSampleLocation : BdEntityBase
{
}
