namespace Lanvirex.Application;

public class CamelCaseValueConverter
{
}
