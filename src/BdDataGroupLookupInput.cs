/*
 * Lookup input for data groups, requiring the group key that scopes every query.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

public class BdDataGroupLookupInput:LookupInput
{
    /// <summary>
    /// 数据分组表Key
    /// </summary>
    [Required]
    public string GroupKey { get; set; }
}
