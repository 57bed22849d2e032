/*
 * View model returned to the device and filled by RefreshShow in PdaPalletModel. The JsonProperty
 * attributes fix the Newtonsoft.Json property names and their output order, so Packages is written
 * before IsNew even though it is declared later.
 */
using Furion.FriendlyException;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Pallet.Dto;
using System.Text.Json.Serialization;

namespace Lanvirex.Application.Pda.Pallet
{
    public class PdaPalletShow : PdaShow
    {
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(Order = 2, PropertyName = "Status")]
        public string? Status { get; set; }


        [JsonProperty(Order =4,PropertyName ="IsNew")]
        public bool IsNew { get; set; } 

        /// <summary>
        /// Pallet barcode; null until a pallet is scanned or created on submit.
        /// </summary>
        [JsonProperty(Order = 5, PropertyName = "PalletNo")]
        public string? PalletNo { get; set; }

        [JsonProperty(Order =6, PropertyName = "Qty")]
        public decimal? Qty {  get; set; }
        [JsonProperty(Order =3, PropertyName = "Packages")]
        public List<PdaPalletDataPackageInfo> Packages { get; set; }=new List<PdaPalletDataPackageInfo>();

       

        [JsonProperty(Order = 7, PropertyName = "BillCells")]
        public Dictionary<string, string> BillCells { get; } = new();
    }
}
