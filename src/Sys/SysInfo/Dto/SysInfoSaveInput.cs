/*
 * Holds a Base64 logo and three title texts for saving system information, with no validation
 * attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Sys.SysInfo.Dto
{
    public class SysInfoSaveInput
    {
        public string SysLogoBase64 { get; set; }
        public string SysTitle { get; set; }
        public string SysSecTitle { get; set; }
        public string SysSecTitleMsg { get; set; }
    }
}
