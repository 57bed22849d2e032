/*
 * A variant of PdaProjPackageModel for box codes whose parts are separated by "@". It overrides
 * only the box-code parsing; scanning, lookups, material checks and submit all come from the base
 * model.
 */
using System;
using Lanvirex.Application.Pda.Proj.ProjPackage;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Furion.FriendlyException;
using Admin.NET.Core;
using SqlSugar;
using Mapster;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud;
using Admin.NET.Core.Service;

namespace Lanvirex.Application.Pda.Proj.ProjPackage.Customer
{
    public class PdaProjPackageLQModel : PdaProjPackageModel
    {
        /// <summary>
        /// A key distinct from the base model's "PdaProjPackageModel".
        /// </summary>
        public override string Key => "PdaProjPackageLQModel";

        public PdaProjPackageLQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }
        /// <summary>
        /// 解析箱码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="packageStr"></param>
        protected override void ExplainBarcodeCurInfo(long tranId, string packageStr)
        {
            var pdaData = GetPdaData(tranId);
            // Needs at least four "@"-separated parts: the second is the customer material number
            // and the fourth is the per-box piece count. For example, "B@CM01@X@ 500" gives CM01
            // and 500; a non-numeric fourth part makes Convert.ToDecimal throw.
            var str = packageStr.Split("@");
            if(str.Length < 4)
            {
                throw Oops.Bah("箱码格式不正确");
            }
            var info = new PdaProjPackageCurInfo()
            {
                FMapNumber = str[1],
                BoxQty = Convert.ToDecimal(str[3].Trim()),
                PackageNo = packageStr
            };
            // As in the base parser, the material fields stay empty until ExplainCurInfo resolves
            // them.
            pdaData.CurInfo = info;
        }
    }
}
