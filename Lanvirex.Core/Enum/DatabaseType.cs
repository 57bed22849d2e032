namespace Lanvirex.Core.Enum;

public enum DatabaseType
{
}
