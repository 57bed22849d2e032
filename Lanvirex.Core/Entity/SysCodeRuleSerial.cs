namespace Lanvirex.Core.Entity;

public class SysCodeRuleSerial
{
}
