/*
 * Class with no members.
 */
namespace Lanvirex.Application;

public class DisplayName
{
}
