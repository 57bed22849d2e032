/*
 * Holds the pallet scan state for one transaction: model key, transaction and user ids, a pallet
 * display object, scanned package barcodes, status and quantity. IsEmptyData returns true whatever
 * the contents.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Pallet.Dto;
using Lanvirex.Core.Entity;

using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Pallet;

public class PdaPalletData : IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get; set; }

    public long UserId { get; set; }

    public PdaShow DataShow { get; set; } = new PdaPalletShow();

    public bool IsEmptyData()
    {
        return true;
    }

    public List<BarPackage> Barcodes { get; set; } = [];

    public PdaPalletStatus Status { get; set; }

    public bool IsNew { get; set; }

    public decimal? Qty { get; set; }

    public BarPackage Pallet { get; set; }

    public bool IsSubmit { get; set; }
    public Dictionary<string, string> BillCells { get; } = new();
}
