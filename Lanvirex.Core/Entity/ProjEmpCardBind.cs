namespace Lanvirex.Core.Entity;

public class ProjEmpCardBind
{
}
