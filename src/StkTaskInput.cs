/*
 * Collects the optional filters for a paged stock-task query, with BasePageInput adding the paging
 * inputs. Every filter is nullable or a reference type, so an unset value is distinguishable from
 * a real one.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    public class StkTaskInput : BasePageInput
    {
        public string BillNo { get; set; }
        public DocumentStatus? DocumentStatus { get; set; }

        /// <summary>
        /// 时间范围开始
        /// </summary>
        public DateTime? DateBegin { get; set; }

        /// <summary>
        /// 时间范围结束
        /// </summary>
        public DateTime? DateEnd { get; set; }


        public StkTaskType? TaskType { get; set; }

        public StkTaskStatus? Status { get; set; }

        public string SrcBillNo { get; set; }

        public string MaterialNumber { get; set; }

        public string MaterialName { get; set; }

        public string BatchNo { get; set; }

        /// <summary>
        /// This is a list rather than a single value, so several entry statuses can be requested at
        /// once. Null and an empty list are distinct states for the caller to handle.
        /// </summary>
        public List<StkTaskEntryStatus> EntryStatus { get; set; }

        public decimal? ExecQty { get; set; }

        public string SrcBillType { get; set; }

        public string SrcWhLocNumber { get; set; }

        public string IngredientUserName { get; set; }

        /// <summary>
        /// Like EntryStatus, this accepts several work groups in one query.
        /// </summary>
        public List<string> WorkGroup { get; set; }

        public string SrcWhAreaNumber { get; set; }

        public string WorkBillNo { get; set; }
        /// <summary>
        /// 有来源库位
        /// </summary>
        public string SrcWhLocStatus { get; set; }
        /// <summary>
        /// 有批号
        /// </summary>
        public string BatchNoStatus { get; set; }
        /// <summary>
        /// 无来源库位
        /// </summary>
        public string NoSrcWhLocNumber { get; set; }
        /// <summary>
        /// 需求开始时间
        /// </summary>
        public DateTime? DemandDateBegin { get; set; }

        /// <summary>
        /// 结束开始时间
        /// </summary>
        public DateTime? DemandDateEnd { get; set; }

    }
}
