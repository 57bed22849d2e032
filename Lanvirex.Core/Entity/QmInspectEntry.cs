namespace Lanvirex.Core.Entity;

public class QmInspectEntry
{
}
