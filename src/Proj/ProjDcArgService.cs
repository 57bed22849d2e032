/*
 * Resolves the K3 Cloud interface and its client once, at construction. It then exposes ERP form
 * and field identifiers, and a tenant id, each computed on every read from the client's account
 * number. Only the tenant id yields a different value when the account number is "999".
 */
using Furion;
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using System;

namespace Lanvirex.Application.Proj
{
    /// <summary>
    /// Registered through Furion's ITransient marker, so each resolution builds a new instance and
    /// fetches a fresh K3 Cloud client.
    /// </summary>
    public class ProjDcArgService : ITransient, IPrivateDependency
    {
        /// <summary>
        /// 服务提供器
        /// </summary>
        public IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// 金蝶端口
        /// </summary>
        public K3CloudClient Client { get; }

        /// <summary>
        /// Kept alongside Client so callers can reach the interface itself, not only the client it
        /// produced.
        /// </summary>
        public K3CloudInterface CloudInterface { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public ProjDcArgService(IServiceProvider serviceProvider)
        {
            // Stored first because the next line resolves the interface through this provider.
            this.ServiceProvider = serviceProvider;

            // Resolved from the injected provider rather than the root container, so it comes from
            // the same scope as the caller.
            CloudInterface = App.GetService<K3CloudInterface>(this.ServiceProvider);
            // Every identifier property reads Client.AccountNumber. If this call throws,
            // construction fails and no instance is produced.
            Client = this.CloudInterface.GetK3CloudClient();
        }

        /// <summary>
        /// 机台Erp单据编码
        /// </summary>
        public string 机台FormId => Client.AccountNumber != "999" ? "kbb874c83239f4b93961676ed0e53906e" : "kbb874c83239f4b93961676ed0e53906e";

        /// <summary>
        /// 生产订单模具
        /// </summary>
        public string 生产订单模具 => Client.AccountNumber != "999" ? "F_asdf_MulLangText_qtr" : "F_asdf_MulLangText_qtr";

        /// <summary>
        /// 生产订单操作员
        /// </summary>
        public string 生产订单操作员 => Client.AccountNumber != "999" ? "F_asdf_MulBase_qtr" : "F_asdf_MulBase_qtr";

        /// <summary>
        /// 生产订单模具是否全校验
        /// </summary>
        public string 生产订单模具是否全校验 => Client.AccountNumber != "999" ? "F_asdf_CheckBox_83g" : "F_asdf_CheckBox_83g";

        /// <summary>
        /// 生产订单人员是否全校验
        /// </summary>
        public string 生产订单人员是否全校验 => Client.AccountNumber != "999" ? "F_asdf_CheckBox_qtr" : "F_asdf_CheckBox_qtr";

        /// <summary>
        /// 生产订单机台类型
        /// </summary>
        public string 生产订单机台类型 => Client.AccountNumber != "999" ? "F_asdf_BaseProperty_83g1" : "F_asdf_BaseProperty_83g1";

        /// <summary>
        /// 租户
        /// </summary>
        public long 租户 => Client.AccountNumber != "999" ? 17301383701701 : 1300000000001;
    }
}
