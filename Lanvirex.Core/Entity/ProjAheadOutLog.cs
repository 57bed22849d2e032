namespace Lanvirex.Core.Entity;

public class ProjAheadOutLog
{
}
