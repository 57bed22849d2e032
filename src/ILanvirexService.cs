namespace Lanvirex.Application;

public interface ILanvirexService<T>
{
}
