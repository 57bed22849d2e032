/*
 * Holds the identity of one ERP bill produced by a successful push, as collected under ErpBill in
 * HandleAudit.
 */
namespace Lanvirex.Application.Pda.LocalBill
{
    public class ProjPdaErpBillInfo
    {
        public string FId { get; set; }
        public string BillNo { get; set; }
        public string TargetBillNo { get; set; }
        public string FormId { get; set; }
        public string SettingNumber { get; set; }
    }
}
