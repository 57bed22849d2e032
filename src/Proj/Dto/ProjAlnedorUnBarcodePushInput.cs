/*
 * Request input carrying only a shipment number.
 */
namespace Lanvirex.Application.Proj.Dto;

public class ProjAlnedorUnBarcodePushInput
{
    public string ShipmentNum { get; set; }
}
