namespace Lanvirex.Application;

public class SeverityLevel
{
}
