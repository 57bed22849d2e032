namespace Lanvirex.Application;

public class SysEntityService
{
}
