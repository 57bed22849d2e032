/*
 * Binds the shared assistant-data base class to one category through Fid and exposes it under the
 * lookup key _AssData_MrReason. The base class, given the service provider and K3 Cloud interface,
 * does all the loading.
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
    public class PdaCloud_AssData_MrReasonModel : PdaCloud_AssData_ModelBase
    {
        public PdaCloud_AssData_MrReasonModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        public override string LookupKey => "_AssData_MrReason";
        /// <summary>
        /// Used as given; changing it points this lookup at a different category.
        /// </summary>
        protected override string Fid => "2fe6f52c9df345129e6b263fdced153a";
    }
}
