/*
 * Enumeration with members B and B1, valued 0 and 1 by default.
 */
namespace Lanvirex.Application.Service.Common.Dto;

public enum StkTaskEntryFStatusEnum
{
    B,
    B1,
}
