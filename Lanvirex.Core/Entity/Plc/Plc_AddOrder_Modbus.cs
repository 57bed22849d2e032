namespace Lanvirex.Core.Entity.Plc;

public class Plc_AddOrder_Modbus
{
    public string TankNo { get; set; }
    public long PalletStaticId { get; set; }
    public string WineNo { get; set; }
    public string WineName { get; set; }
}
