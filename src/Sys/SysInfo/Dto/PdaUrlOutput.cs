/*
 * Carries the APK download URL and PDA server URL for getPdaUrl.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Sys.SysInfo.Dto
{
    public class PdaUrlOutput
    {
        public string ApkUrl { get; set; }
        public string PdaServerUrl { get; set; }
    }
}
