namespace Lanvirex.Application.DtoValidator;

public enum StkInNoticeEntryReceiveStatus
{
    All,
    Part,
    New,
}
