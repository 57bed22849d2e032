/*
 * Plain settable string properties for an account's identifier, credentials and adapter URL.
 */
namespace Lanvirex.Application.Pda.Contract;

public class AccountInfo
{
    public string AccountId { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public string AdapterUrl { get; set; }
}
