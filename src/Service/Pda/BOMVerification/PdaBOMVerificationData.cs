/*
 * Holds the session state for a PDA BOM verification screen: user and transaction ids, the current
 * BarBarcode, its display model and a map of barcode cells.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.BOMVerification;

public class PdaBOMVerificationData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    public bool IsEmptyData()
    {
        return true;
    }
    public BarBarcode CurBarcode { get; set; }
    public PdaShow DataShow { get; set; } = new PdaBOMVerificationShow();
    /// <summary>
    /// The map is get-only and created once, so callers fill it in place and cannot replace it.
    /// </summary>
    public Dictionary<string, string> BarcodeCells { get; } = new();
}
