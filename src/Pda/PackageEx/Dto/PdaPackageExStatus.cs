/*
 * Enumerates two status values, In and Out, numbered zero and one.
 */
namespace Lanvirex.Application.Pda.PackageEx.Dto;

public enum PdaPackageExStatus
{
    In,
    Out,
}
