/*
 * QTRKSQ variant of the inbound-notice-to-stock model, which keeps all base behavior except the
 * summary operation fields it sets after base initialization.
 */
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using SqlSugar;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_QTRKSQ;

public class PdaLocalBillStkInNotice_StkInStock_QTRKSQModel : PdaLocalBillStkInNotice_StkInStockModel
{
    public override string Key { get; } = "StkInNotice_StkInStock_QTRKSQ";

    public PdaLocalBillStkInNotice_StkInStock_QTRKSQModel(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        base.Initialization();

        // Replaces the base list so scanned lines merge only when material number, source bill id
        // and source entry id all match. For example, one material scanned for two entries of the
        // same notice stays on two lines.
        Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>()
        {
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "Material.Number",
                ScanFieldName = "MaterialNumber",
            },
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "SrcBillId",
                ScanFieldName = "SrcBillId",
            },
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "SrcBillEntryId",
                ScanFieldName = "SrcBillEntryId",
            }
        };
    }
}
