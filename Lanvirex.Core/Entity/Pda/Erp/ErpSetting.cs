namespace Lanvirex.Core.Entity.Pda.Erp;

public class ErpSetting
{
    public string DefUserName { get; set; }
}
