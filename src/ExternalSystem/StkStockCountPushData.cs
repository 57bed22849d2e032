/*
 * Groups one stock count bill, a single entry line and their warehouse, material, location, unit,
 * owner and related records into one settable object that extends EsBasePush.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem;

public class StkStockCountPushData : EsBasePush
{
    public StkStockCount Bill { get; set; }
    public StkStockCountEntry Entry { get; set; }
    /// <summary>
    /// The Bill_ prefix groups records that pair with Bill, and the Entry_ prefix groups those that
    /// pair with Entry.
    /// </summary>
    public BdWarehouse Bill_Warehouse { get; set; }
    public BdMaterial Entry_Material { get; set; }
    public BdBatchFile Entry_BatchFile { get; set; }
    public BdWhArea Entry_WhArea { get; set; }
    public BdWhLoc Entry_WhLoc { get; set; }
    public BdUnit Entry_Unit { get; set; }
    public BdContainer Entry_Container { get; set; }
    public BdOwner Entry_Owner { get; set; }
    public BdAuxPropValue Entry_AuxPropValue { get; set; }
}
