/*
 * Holds a fixed configuration table, per its summary for sync business, that maps each sync key
 * string to a value string, exposed through one static property on ProjArgs.
 */
namespace Lanvirex.Application.Proj
{
    /// <summary>
    /// EsSyncs is an expression-bodied property, so every read builds a new dictionary. Edits a
    /// caller makes to it are lost on the next read, and a repeated key in the initializer would
    /// throw ArgumentException on each read. Several keys share the same value, so the table only
    /// works in the key-to-value direction.
    /// </summary>
    public class ProjArgs
    {
        /// <summary>
        /// 同步业务配置
        /// </summary>
        public static Dictionary<string, string> EsSyncs => new Dictionary<string, string>
            {
                { "_StkTransfer_SCRKDBD", "StkTransferDirectPassiveSingle" },
                { "_StkTransfer_ZJDBD", "StkTransferDirectPassiveSingle"  },
                { "StkInNotice_StkInStock_SCRK", "PrdINSTOCK"  },
                { "StkInNotice_StkInStock_THRKD","SalReturnStock"  },
                { "StkInNotice_StkReceive_CGSH", "PurReceiveBill"  },
                { "StkInNotice_StkReceive_QTRKSH", "PurReceiveBill"  },
                { "StkInNotice_StkReceive_WWCGSH","PurReceiveBill"  },
                { "StkOutNotice_StkOutStock_CGTLCK", "PurMRB"  },
                { "StkReceive_StkInStock_CGRK", "StkMiscellaneousTake"  },
                { "StkReceive_StkInStock_WWCGRK", "StkMiscellaneousTake"  },
                { "StkReceive_StkInStock_QTRK", "StkMISCELLANEOUS"  },
                { "StkReceive_StkOutStock_SHTLCKD","PurMRBPurReceiveBill"  },
                { "StkReceive_StkOutStock_WWTZTL", "PurMRBPurReceiveBill"  },
                { "StkOutNotice_StkOutStock_QTCKD", "StkMisDelivery" },
                { "StkOutNotice_StkTransfer_CJLLSQDBD","StkTransferDirectPassiveSingle"  },
                { "StkOutNotice_StkTransfer_FHTZDDBD","StkTransferDirectPassiveSingle"  },
                { "StkOutNotice_StkTransfer_JSFHTZDDBD","StkTransferDirectSAL"  },
                { "StkOutNotice_StkTransfer_SCYLQDDBD","StkTransferDirect"  },
                { "StkOutNotice_StkTransfer_WWYLQDDBD","StkTransferDirectSub"  },
                { "StkOutNotice_StkTransfer_WYDBD", "StkTransferDirectPassiveSingle" },
                { "StkOutNotice_StkTransfer_WYTLDBD", "StkTransferDirectPassiveSingle" },
                { "_StkTransfer_SCTLDBD", "StkTransferDirectPassiveSingle" },
                { "_StkTransfer_SCTLDBD2", "SalReturnNotice" },
                { "_StkStockCount_JTPD","StkStockCountInput"  },
                { "_StkStockCount_SLHZPD","StkStockCountInput"  },
                { "_StkAdjustment_KCPY","StkStockCountGain"  },
                { "_StkAdjustment_KCPK","StkStockCountLoss"  }
            };



    }
}
