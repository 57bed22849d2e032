/*
 * Outcome of a delete call: a success flag, a message and the CommitResult list returned for the
 * records, created through the Success and Fail factories.
 */
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class DeleteBillResult
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; }

    public List<CommitResult> CommitResults { get; set; } = new List<CommitResult>();

    /// <summary>
    /// Both factories replace a null list with an empty one; Success defaults the message to an
    /// empty string.
    /// </summary>
    public static DeleteBillResult Success(string message = "",
        List<CommitResult> commitResults = null)
    {
        return new DeleteBillResult
        {
            IsSuccess = true,
            Message = message,
            CommitResults = commitResults ?? new List<CommitResult>()
        };
    }

    public static DeleteBillResult Fail(string message,
        List<CommitResult> commitResults = null)
    {
        return new DeleteBillResult
        {
            IsSuccess = false,
            Message = message,
            CommitResults = commitResults ?? new List<CommitResult>()
        };
    }
}
