/*
 * Enumeration with the single member ds, valued 0 by default.
 */
namespace Lanvirex.Application.Service.Common.Dto;

public enum StkTaskTypeEnum
{
    ds,
}
