namespace Lanvirex.Application;

public class ApsIndexOrderScheduleInput
{
}
