namespace Lanvirex.Application.Model;

public class BarModelUpdatePrintedQtyInput
{
}
