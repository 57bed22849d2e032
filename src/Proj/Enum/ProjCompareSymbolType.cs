/*
 * Comparison operators, each carrying its operator text (=, >, <>, between) in a Description
 * attribute. Values start at 1, so Between is 7.
 */
using System.ComponentModel;

namespace Lanvirex.Application.Proj.Enum;

public enum ProjCompareSymbolType
{
    [Description("=")]
    Equal =1,
    
    [Description(">")]
    GreaterThan,
    
    [Description(">=")]
    GreaterThanOrEqual,
    
    [Description("<")]
    LessThan,
    
    [Description("<=")]
    LessThanOrEqual,
    
    [Description("<>")]
    NotEqual,
    
    [Description("between")]
    Between
    
}
