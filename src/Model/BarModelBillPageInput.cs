namespace Lanvirex.Application.Model;

public class BarModelBillPageInput
{
}
