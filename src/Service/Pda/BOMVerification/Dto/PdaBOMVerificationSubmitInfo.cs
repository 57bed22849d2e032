/*
 * Empty data holder with only a parameterless constructor.
 */
namespace Lanvirex.Application.Service.Pda.BOMVerification.Dto;

public class PdaBOMVerificationSubmitInfo
{
    public PdaBOMVerificationSubmitInfo()
    {
    }
}
