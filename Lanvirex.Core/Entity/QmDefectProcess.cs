namespace Lanvirex.Core.Entity;

public class QmDefectProcess : BdEntityBase
{
}
