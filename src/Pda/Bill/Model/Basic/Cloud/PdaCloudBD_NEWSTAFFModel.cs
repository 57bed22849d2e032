/*
 * Builds K3 Cloud queries for staff lookups on a PDA scan and turns the resulting rows into lookup
 * items. Neither query uses the transaction's scan head, so staff are filtered only by
 * FForbidStatus "A". Both queries also select FStaffNumber, which GetLookupOutput reads for the
 * title. The searches match staff number or name and sort by staff number. Each item is keyed by
 * FSTAFFID.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_NEWSTAFFModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_NEWSTAFFModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_NEWSTAFF";

        /// <summary>
        /// FStaffNumber is selected twice, once under the alias FNumber and once under its own
        /// name, so later steps can read it by either column. The keyword is matched against
        /// FStaffNumber and FName in orGroup "group1".
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FSTAFFID AS FID", "FNumber AS FNumber", "FName AS FName","FStaffNumber AS FStaffNumber"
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
        /// Fetches one staff row by FSTAFFID, with the forbid-status filter still applied.
        /// FStaffNumber stays in the field list because GetLookupOutput reads that column to build
        /// the title.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FSTAFFID AS FID", "FNumber AS FNumber", "FName AS FName","FStaffNumber"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FSTAFFID", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStaffNumber")
                }
            };
        }

        /// <summary>
        /// Maps each row to a lookup item keyed by the FID alias of FSTAFFID. The title is the
        /// staff number rather than FNumber, and the subtitle is the name. The output keeps the row
        /// order of the table.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            var output = new List<PdaLookupOutput>();
            //key,title,subtitle
            foreach (DataRow row in table.Rows)
            {
                // The ?. and ?? turn a null cell into "", and a DBNull cell already gives "" from
                // ToString. A missing column still makes the DataRow indexer throw.
                var item = new PdaLookupOutput
                {
                    Key = row["FID"]?.ToString() ?? "",
                    Title = row["FStaffNumber"]?.ToString() ?? "",
                    SubTitle = row["FName"]?.ToString() ?? "",
                };
                output.Add(item);
            }
            return output;
        }
    }
}
