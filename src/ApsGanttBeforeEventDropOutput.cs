namespace Lanvirex.Application;

public class ApsGanttBeforeEventDropOutput
{
    public bool Success { get; set; }
    public string Message { get; set; }
}
