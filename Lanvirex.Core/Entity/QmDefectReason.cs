namespace Lanvirex.Core.Entity;

public class QmDefectReason : BdEntityBase
{
    public string Name { get; set; }
    public bool IsForbid { get; set; }
    public long DefectTypeId { get; set; }
    public bool IsDelete { get; set; }
    public string Number { get; set; }
    public long? Id { get; set; }
}
