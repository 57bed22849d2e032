using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云生产-PPBOM-生产领料单数据模型(模具人员校验的领料, 单头带生产订单内码 FMoId)
    /// </summary>
    public class ProjDcPdaCloudPrdPpbom_PrdPickMtrlModel : PdaCloudPrdPpbom_PrdPickMtrlModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProjDcPdaCloudPrdPpbom_PrdPickMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 头部查询
        /// </summary>
        public override List<string> HeadSelect => [.. base.HeadSelect, "FMoId"];

        /// <summary>
        /// 选单Key
        /// </summary>
        public override string LookupKey => "ProjDcPRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";
    }
}
