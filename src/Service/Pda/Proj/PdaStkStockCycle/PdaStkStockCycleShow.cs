using Lanvirex.Application.Pda.Base;

namespace Lanvirex.Application.Service.Pda.Proj.PdaStkStockCycle;

/// <summary>循环盘点的显示数据</summary>
public class PdaStkStockCycleShow : PdaShow
{
}
