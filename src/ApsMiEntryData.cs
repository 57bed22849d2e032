namespace Lanvirex.Application;

public class ApsMiEntryData
{
}
