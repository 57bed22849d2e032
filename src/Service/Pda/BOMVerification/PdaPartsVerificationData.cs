/*
 * Holds the state for one parts-verification step: model key, transaction and user ids, the
 * current barcode, a display object and a barcode-cell map.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.BOMVerification
{
    public class PdaPartsVerificationData:IPdaData
    {
        public string ModelKey { get; set; }
        public long TranId { get; set; }
        public long UserId { get; set; }
        public bool IsEmptyData()
        {
            // Returns true regardless of what the properties hold.
            return true;
        }

        public BarBarcode CurBarcode { get; set; }

        /// <summary>
        /// Starts as a PdaPartsVerificationShow, and that object's BarcodeCells is a different
        /// dictionary from this class's own.
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaPartsVerificationShow();
        /// <summary>
        /// 条码对应的单元字段(key:条码内部变量名   value：条码内单元名) 
        /// </summary>
        public Dictionary<string, string> BarcodeCells { get; } = new Dictionary<string, string>();
    }
}
