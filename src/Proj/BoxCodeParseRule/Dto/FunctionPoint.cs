namespace Lanvirex.Application.Proj.BoxCodeParseRule.Dto;

public class FunctionPoint
{
}
