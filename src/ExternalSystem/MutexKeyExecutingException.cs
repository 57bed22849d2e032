namespace Lanvirex.Application.ExternalSystem;

public class MutexKeyExecutingException
{
}
