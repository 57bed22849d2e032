namespace Lanvirex.Application.Proj.Service.Dto;

public enum ProjStockCycleStatus
{
    N,
    Y,
}
