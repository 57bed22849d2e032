/*
 * Outcome of a save call: a success flag, a message and the CommitResult list returned for the
 * records, built through the Success and Fail factories.
 */
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class SaveBillResult
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; }

    public List<CommitResult> CommitResults { get; set; } = new List<CommitResult>();

    /// <summary>
    /// A null list becomes an empty one in both factories; Success defaults the message to an empty
    /// string.
    /// </summary>
    public static SaveBillResult Success(string message = "",
        List<CommitResult> commitResults = null)
    {
        return new SaveBillResult
        {
            IsSuccess = true,
            Message = message,
            CommitResults = commitResults ?? new List<CommitResult>()
        };
    }

    public static SaveBillResult Fail(string message,
        List<CommitResult> commitResults = null)
    {
        return new SaveBillResult
        {
            IsSuccess = false,
            Message = message,
            CommitResults = commitResults ?? new List<CommitResult>()
        };
    }
}
