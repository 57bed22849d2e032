/*
 * Declares an output type with no members, so it serializes as an empty object.
 */
namespace Lanvirex.Application.Service.GoView.Dto
{
    public class SmartParkCommandOutput
    {
    }
}
