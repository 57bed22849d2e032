/*
 * Nested shape of a shipment list: the root holds SHIPMENT_LIST, and each entry pairs one
 * SHIPMENT_HEADER with its own SHIPMENT_LINE list. The shipment number sits on both the header and
 * each line. Every line field, SHIPMENT_QTY included, is a string, so any numeric parsing is left
 * to the code that reads it.
 */
namespace Lanvirex.Application.Proj.Dto;

public class ProjAlnedorShipmentListDto
{
    public List<ProjAlnedorShipmentList> SHIPMENT_LIST { get; set; }
}

public class ProjAlnedorShipmentList
{
    public ProjAlnedorShipmentHeader SHIPMENT_HEADER { get; set; }
    public List<ProjAlnedorShipmentLine> SHIPMENT_LINE { get; set; }
}

public class ProjAlnedorShipmentHeader
{
    public string VENDOR_NAME { get; set; }
    public string ORGANIZATION_CODE { get; set; }
    public string SHIP_TO_CONTACT { get; set; }
    public string VENDOR_CODE { get; set; }
    public string SHIP_TO_LOCATION { get; set; }
    public string SHIPMENT_NUM { get; set; }
    public string SHIP_TO_TELEPHONE { get; set; }
    public string SHIPMENT_TYPE { get; set; }
    public string SHIP_TO_ADDRESS { get; set; }
}
public class ProjAlnedorShipmentLine
{
    public string SHIPMENT_SPEC { get; set; }
    public string PO_NUMBER { get; set; }
    public string SHIPMENT_LINE_NUM { get; set; }
    public string UNIT { get; set; }
    public string SHIPMENT_NUM { get; set; }
    public string SHIPMENT_QTY { get; set; }
    public string SHIPMENT_TYPE { get; set; }
    public string MATERIAL_CODE { get; set; }
}
