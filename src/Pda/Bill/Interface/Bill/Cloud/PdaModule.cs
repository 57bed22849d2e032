/*
 * Bill modules that come with the framework, referenced by PdaRegisterAttribute.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 框架自带的单据模块
/// </summary>
public enum PdaModule
{
    CloudPurReceiveBillStkInStock,
    CloudSalDeliveryNoticeSalOutStock,
    CloudSalConsignmentSettleSalReturnStock,
}
