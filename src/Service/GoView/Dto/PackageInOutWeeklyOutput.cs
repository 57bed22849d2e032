/*
 * Pairs nullable dimension names with a list of string-keyed dictionaries as source rows.
 */
namespace Lanvirex.Application.Service.GoView.Dto;

public class PackageInOutWeeklyOutput
{
    public List<string?> Dimensions { get; set; }
    public List<Dictionary<string,object>> Source { get; set; }
}
