namespace Lanvirex.Core.Entity;

public class StkBillTypeExt
{
    public object[] Id { get; set; }
    public long TenantId { get; set; }
    public string SettingJson { get; set; }
}
