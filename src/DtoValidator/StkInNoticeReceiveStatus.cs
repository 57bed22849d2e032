namespace Lanvirex.Application.DtoValidator;

public enum StkInNoticeReceiveStatus
{
    All,
    Part,
    New,
}
