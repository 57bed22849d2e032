/*
 * Declares a public class with no members in the K3Cloud API client namespace.
 */
namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

public class FlexDisplayFormat
{
}
