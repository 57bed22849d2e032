namespace Lanvirex.Core.Entity.Qm;

public class BdInspectMaterialCategory
{
}
