/*
 * Export input that pairs a model with rows held as field-to-value dictionaries; Items starts
 * empty.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Model.Dto;

public class BaseBdExportBySearchInput
{
    public IBdModel BdModel { get; set; }
    public List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
}
