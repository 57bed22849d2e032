/*
 * Builds the K3 Cloud query parameters for employee lookups on a PDA scan: a keyword search over
 * staff number and name, and a fetch by internal FID. Unlike the organization-bound models,
 * neither method reads the scan head. tranId goes unused, so employees are filtered only by
 * FForbidStatus "A". Both methods order results by staff number.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_EmpinfoModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_EmpinfoModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_Empinfo";

        /// <summary>
        /// FStaffNumber is returned under the alias FNumber, so the number column carries the staff
        /// number. The keyword is matched against FStaffNumber and FName, which share orGroup
        /// "group1".
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FID AS FID", "FStaffNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                     new QueryFilter("FStaffNumber", QueryType.Contains, keyword, orGroup: "group1"),
                    new QueryFilter("FName", QueryType.Contains, keyword, orGroup: "group1")
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStaffNumber")
                }
            };
        }

        /// <summary>
        /// Fetches one employee by FID with the FForbidStatus "A" filter still applied, so a
        /// forbidden employee returns no row even when the id exists.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                     "FID AS FID", "FStaffNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                   
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FID", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStaffNumber")
                }
            };
        }
    }
}
