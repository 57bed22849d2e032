namespace Lanvirex.Application;

/// <summary>Operator of a query condition (QueryCondition.Op); sent by name from the client.</summary>
public enum DataQueryOp
{
    Equals,
    NotEquals,
    NotEqualsOrNull,
    Like,
    NotLike,
    NotLikeOrNull,
    LikeLeft,
    LikeRight,
    GreaterThan,
    GreaterThanOrEquals,
    LessThan,
    LessThanOrEquals,
    In,
    NotIn,
    NotInOrNull,
    IsNull,
    IsNotNull,
    IsNullOrEmpty,
    IsNotNullOrEmpty,
    IsNotNullAndEmpty,
    Between,
}

/// <summary>Sort direction of QueryOrderBy.</summary>
public enum QuerySortType
{
    Asc,
    Desc,
}
