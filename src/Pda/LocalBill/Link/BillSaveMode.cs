namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// 本地单据的保存方式
/// </summary>
public enum BillSaveMode
{
    /// <summary>经目标单的服务(SubmitBillType)保存</summary>
    Api,

    /// <summary>经中台服务(K3SaveBillServiceConfig.SubmitUrl)保存</summary>
    Webservice
}
