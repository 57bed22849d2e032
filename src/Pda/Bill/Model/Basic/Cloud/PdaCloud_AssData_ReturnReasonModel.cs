/*
 * Binds the shared assistant-data base class to a single category through Fid and registers it
 * under the lookup key _AssData_ReturnReason. All querying is done by the base class with the
 * injected service provider and K3 Cloud interface.
 */
using Kingdee.CDP.WebApi.SDK;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Pda;
using Lanvirex.Application.Pda.Contract;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloud_AssData_ReturnReasonModel : PdaCloud_AssData_ModelBase
    {
        public PdaCloud_AssData_ReturnReasonModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        public override string LookupKey => "_AssData_ReturnReason";
        /// <summary>
        /// Taken as a fixed literal; a different value selects a different category.
        /// </summary>
        protected override string Fid => "0e10eebeb89c41c2b586418fa6f3421c";
    }
}
