namespace Lanvirex.Core.Enum;

public enum EngCutterStatus
{
}
