namespace Lanvirex.Core.Entity;

public class StkAdjustmentDirection
{
}
