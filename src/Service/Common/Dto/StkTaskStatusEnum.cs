namespace Lanvirex.Application.Service.Common.Dto;

public enum StkTaskStatusEnum
{
    B,
}
