namespace Lanvirex.Core.Enum.Proj;

public enum ConverType
{
    Production,
    Visit,
}
