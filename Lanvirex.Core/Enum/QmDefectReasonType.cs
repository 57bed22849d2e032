using Lanvirex.Core.Entity;

namespace Lanvirex.Core.Enum;

public enum QmDefectReasonType
{
}
