namespace Lanvirex.Application.Service.Pda.Proj.PdaStkStockCycle;

public class PdaStkStockCycleShow
{
}
