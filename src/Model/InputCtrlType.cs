/*
 * Kinds of search control: text box, dropdown or date range.
 */
namespace Lanvirex.Application.Model;

public enum InputCtrlType
{
    Input,
    Select,
    DateRange,
}
