/*
 * Selects a delivery notice by its internal id for this package view. It reads the notice head
 * through the K3Cloud delivery-notice service and fills HeadInfo from it, and it throws when no
 * head is found. It then queries SAL_DELIVERYNOTICE for the non-empty F_asdf_BaseProperty_qtr
 * values and stores the first one as the material group, with a flag for when there is none. It
 * finishes by running ExplainCurInfo, so the current box code is interpreted against the new head.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

namespace Lanvirex.Application.Pda.Proj.ProjPackage
{
    public partial class ProjAlnedorCustPackageView
    {
        /// <summary>
        /// 选择发货通知单: 按单据内码取表头(含物料组), 再解释箱码
        /// </summary>
        private async Task SelectLookupDataBillNo(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            // The filter also includes the customer short name already in the data, so a notice
            // for another customer returns no rows.
            var page = await Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider).PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
            {
                CustShortName = pdaData.CustShortName,
                FInterID = valueKey,
            });
            // Only the first row is used, and each missing field becomes "".
            pdaData.HeadInfo = page.Items.Select(r => new PdaProjPackageHeadInfo()
            {
                FInterId = r["FID"]?.ToString() ?? "",
                FBillNo = r["FBillNo"]?.ToString() ?? "",
                FDate = r["FDate"]?.ToString() ?? "",
                FCustId = r["FCustomerID"]?.ToString() ?? "",
                FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? "",
            }).FirstOrDefault();
            // Throws before HeadInfo's id is used in the next query.
            if (pdaData.HeadInfo == null)
            {
                throw Oops.Bah("没有找到源单");
            }
            var groups = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "SAL_DELIVERYNOTICE",
                FieldKeys = new List<string>() { "F_asdf_BaseProperty_qtr" },
                Filters = new List<QueryFilter>()
                {
                    new("FID", QueryType.Equals, pdaData.HeadInfo.FInterId),
                    new("F_asdf_BaseProperty_qtr", QueryType.NotEquals, ""),
                },
            });
            // All() is true for an empty result. With no rows, the flag is true and the group is
            // "".
            pdaData.HeadInfo.IsMaterialGroupAllNull = groups.All(r => string.IsNullOrEmpty(r["F_asdf_BaseProperty_qtr"]?.ToString()));
            // Otherwise the first non-empty value is kept and any others are ignored.
            pdaData.HeadInfo.FMaterialGroup = pdaData.HeadInfo.IsMaterialGroupAllNull ? "" : groups.First(r => !string.IsNullOrEmpty(r["F_asdf_BaseProperty_qtr"]?.ToString()))["F_asdf_BaseProperty_qtr"].ToString();
            // Runs last, so the explanation sees the new head and material group.
            ExplainCurInfo(tranId);
        }
    }
}
