namespace Lanvirex.Core.Entity;

public class OpcInOutBiz
{
}
