namespace Lanvirex.Application.Model;

public class BarModelDisuseInput
{
}
