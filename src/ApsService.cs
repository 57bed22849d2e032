namespace Lanvirex.Application;

public class ApsService
{
    public Task ApsMiToApsMiEntry(ApsMiToApsMiEntryInput op, bool arg2) => throw new NotImplementedException();
}
