/*
 * Adds to PdaShow a public BarcodeCells dictionary field that starts empty per instance; being a
 * field, it can be reassigned.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.BOMVerification
{
    public class PdaPartsVerificationShow : Lanvirex.Application.Pda.Base.PdaShow
    {
        /// <summary>
        /// 条码对应的单元字段(key:条码内部变量名   value：条码内单元名) 
        /// </summary>
        public Dictionary<string, string> BarcodeCells = new Dictionary<string, string>();
    }
}
