namespace Lanvirex.Application;

public interface ILookup<T1, T2>
{
}
