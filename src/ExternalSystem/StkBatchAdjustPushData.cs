/*
 * Holds one batch-adjust entry together with its bill, the bill's warehouse and the entry's
 * related master data as a single flat push record.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem;

public class StkBatchAdjustPushData : EsBasePush {
    /// <summary>
    /// Bill and Entry are non-null and must be assigned; the related references may stay null.
    /// </summary>
    public StkBatchAdjust Bill { get; set; } = null!;
    public BdWarehouse? Bill_Warehouse { get; set; }
    public StkBatchAdjustEntry Entry { get; set; } = null!;
    public BdMaterial? Entry_Material { get; set; }
    public BdBatchFile? Entry_BatchFile { get; set; }
    public BdWhArea? Entry_WhArea { get; set; }
    public BdWhLoc? Entry_WhLoc { get; set; }
    public BdUnit? Entry_Unit { get; set; }
    public BdContainer? Entry_Container { get; set; }
    public BdOwner? Entry_Owner { get; set; }
    public BdAuxPropValue? Entry_AuxPropValue { get; set; }
}
