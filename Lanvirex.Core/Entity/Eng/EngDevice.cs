using Lanvirex.Core.Entity;

namespace Lanvirex.Core.Entity.Eng;

public class EngDevice : BdEntityBase
{
}
