/*
 * Message-only exception, e.g. for unsupported auxiliary-property filter operators.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class K3CloudClientException : Exception
{
    public K3CloudClientException(string message) : base(message)
    {
    }
}
