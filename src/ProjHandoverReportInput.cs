/*
 * Holds the optional filter values for a paged query, adding text, list, date-range and
 * printed-status criteria to the paging fields inherited from BasePageInput.
 */
using Lanvirex.Core.Enum;
using Admin.NET.Core;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    public class ProjHandoverReportInput :BasePageInput
    {
        public string BillNo { get; set; }
        public string WorkBillNo { get; set; }
        public string MaterialNumber { get; set; }
        public string MaterialName { get; set; }
        public string ProductMaterialNumber { get; set; }
        public string ProductMaterialName { get; set; }
        public string TaskBillNo { get; set; }
        /// <summary>
        /// Takes several task entry statuses at once, as a list of the StkTaskEntryStatus enum
        /// rather than a single value.
        /// </summary>
        public List<StkTaskEntryStatus> TaskEntryStatus { get; set; }
        public string BillType { get; set; }
        /// <summary>
        /// Holds several work group names, unlike the single-string filters around it.
        /// </summary>
        public List<string> WorkGroup { get; set; }
        public string BatchNo { get; set; }
        /// <summary>
        /// Each time range is a nullable begin and end pair, so either bound can be left unset.
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }
        public DateTime? CreateTimeEnd { get; set; }
        public DateTime? DateBegin { get; set; }
        public DateTime? DateEnd { get; set; }
        public string TaskUpdateUserName { get; set; }
        /// <summary>
        /// 转入制单人
        /// </summary>
        public string TransferCreateUserName { get; set; }
        /// <summary>
        /// 转入制单时间开始
        /// </summary>
        public DateTime? TransferCreateTimeBegin { get; set; }
        /// <summary>
        /// 转入制单时间结束
        /// </summary>
        public DateTime? TransferCreateTimeEnd { get; set; }
        /// <summary>
        /// 是否已打印
        /// </summary>
        public bool? IsPrinted { get; set; }
    }
}
