/*
 * Exception type that only takes a message; it offers no constructor for an inner exception.
 */
namespace Lanvirex.Application.Pda.ExceptionType;

public class PdaException : System.Exception
{
    public PdaException(string message) : base(message)
    {
    }
}
