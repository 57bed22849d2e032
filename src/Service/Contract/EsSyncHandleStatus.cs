namespace Lanvirex.Application.Service.Contract;

public enum EsSyncHandleStatus
{
    Success,
}
