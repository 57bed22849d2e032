namespace Lanvirex.Core.Entity;

public class ApsWorkTimeSetting
{
    public long Id { get; set; }
}
