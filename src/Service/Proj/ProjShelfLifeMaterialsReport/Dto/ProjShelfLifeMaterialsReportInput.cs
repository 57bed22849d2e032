/*
 * Carries the paging fields inherited from BasePageInput plus three optional text filters:
 * material code, material name and warehouse location code.
 */
using Admin.NET.Core;

namespace Lanvirex.Application.Service.Proj.ProjShelfLifeMaterialsReport.Dto
{
    public class ProjShelfLifeMaterialsReportInput : BasePageInput
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string WhLocNumber { get; set; }
    }
}
