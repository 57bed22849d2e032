using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto
{
    /// <summary>
    /// K3Cloud员工查询Input
    /// </summary>
    public class K3CloudBdEmpinfoInput : ErpPageInput
    {
        /// <summary>
        /// 工号
        /// </summary>
        public string? Number { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// 组织编码
        /// </summary>
        public string? UseOrgIdNumber { get; set; }

        /// <summary>
        /// 组织名称
        /// </summary>
        public string? UseOrgIdName { get; set; }
    }
}
