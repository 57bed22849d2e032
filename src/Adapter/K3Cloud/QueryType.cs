namespace Lanvirex.Application.Adapter.K3Cloud;

public enum QueryType
{
    Id,
    StdIn,
    Contains,
    GreaterThanOrEquals,
    LessThanOrEquals,
    NotEquals,
    GreaterThan,
    StartsWith,
    EndsWith,
    IsNotNull,
    IsNull,
    NotContains,
}
