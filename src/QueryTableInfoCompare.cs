namespace Lanvirex.Application;

public class QueryTableInfoCompare
{
}
