namespace Lanvirex.Core.Enum;

public enum EngDocumentStatus
{
    Auditted,
    Added,
    UnAuditted,
}
