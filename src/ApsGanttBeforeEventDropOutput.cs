namespace Lanvirex.Application;

/// <summary>甘特图拖拽前检查结果：Success 为 false 时 Message 是要用户确认的提示</summary>
public class ApsGanttBeforeEventDropOutput
{
    public bool Success { get; set; }
    public string Message { get; set; }
}
