/*
 * An empty class, IsIgnore, with no members or behaviour.
 */
namespace Lanvirex.Application;

public class IsIgnore
{
}
