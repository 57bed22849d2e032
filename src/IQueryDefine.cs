namespace Lanvirex.Application;

public interface IQueryDefine
{
}
