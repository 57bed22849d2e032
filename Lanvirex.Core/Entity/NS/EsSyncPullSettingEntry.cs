namespace Lanvirex.Core.Entity.NS;

public class EsSyncPullSettingEntry
{
    public string? RefPullSettingNumber { get; set; }
}
