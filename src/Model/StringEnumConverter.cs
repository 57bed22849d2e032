namespace Lanvirex.Application.Model;

public class StringEnumConverter
{
}
