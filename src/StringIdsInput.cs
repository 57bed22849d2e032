/*
 * Carries the list of string primary keys for batch requests; the list is required.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

public class StringIdsInput
{
    /// <summary>
    /// Id主键集合
    /// </summary>
    [Required(ErrorMessage = "Id主键集合不能为空")]
    public List<string> Ids { get; set; }
}
