/*
 * Pairs a grid identifier with that grid's settings, held as raw JSON text.
 */
using Admin.NET.Core;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;

namespace Lanvirex.Application.Proj.Dto
{
    public class WebGridSettingInput
    {
        public string GridId { get; set; }
        public string Json { get; set; }
    }
}
