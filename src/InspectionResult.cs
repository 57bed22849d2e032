namespace Lanvirex.Application;

public class InspectionResult
{
}
