namespace Lanvirex.Core.Entity;

public class SysThirdAccessEntry
{
}
