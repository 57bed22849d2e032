namespace Lanvirex.Application.Adapter.K3Cloud;

public enum QueryOrderType
{
    Desc,
    Asc,
}
