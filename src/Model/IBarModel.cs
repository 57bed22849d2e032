/*
 * Describes a barcode model by its service, schema and parameters.
 */
namespace Lanvirex.Application.Model;

public interface IBarModel
{
    string ModelServiceName { get; set; }
    BarModelSchema ModelSchema { get; set; }
    BarModelParams ModelParams { get; set; }
}
