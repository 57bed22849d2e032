/*
 * Empty interface that declares no members for implementers to provide.
 */
namespace Lanvirex.Application.Service.Contract;

public interface IModelUserConfig
{
}
