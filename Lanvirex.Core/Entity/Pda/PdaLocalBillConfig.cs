namespace Lanvirex.Core.Entity.Pda;

public class PdaLocalBillConfig
{
    public string Key { get; set; }
    public string BillParams { get; set; }
    public string BillSchema { get; set; }
    public string LinkParam { get; set; }
}
