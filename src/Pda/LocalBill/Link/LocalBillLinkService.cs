/*
 * Looks up a link parameter object by key. On first use it scans the executing assembly for
 * concrete classes implementing ILocalBillLinkParam (other than LocalBillLinkParamBase), creates
 * each one to read its Key, and caches a key-to-type map in a static dictionary shared by all
 * instances. Each constructor call then creates a fresh instance of the matched type. Unless
 * isExplain is set, that instance is replaced by the one PdaLocalBillConfigService returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// LocalBillLink服务
/// </summary>
public class LocalBillLinkService
{
    protected IServiceProvider ServiceProvider { get; }
    
    protected static Dictionary<string, Type> LinkTypes { get; set; }

    public ILocalBillLinkParam LinkParam { get; }
    
    public LocalBillLinkService(IServiceProvider serviceProvider, string key, bool isExplain = false)
    {
        ServiceProvider = serviceProvider;
        LinkParam = GetLocalBillLinkParam(key, isExplain);
    }

    private ILocalBillLinkParam GetLocalBillLinkParam(string key, bool isExplain)
    {
        if (LinkTypes == null)
        {
            var interfaceType = typeof(ILocalBillLinkParam);
            var localBillLinkParams = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && interfaceType.IsAssignableFrom(t))
                .ToList();
            var linkTypes = new Dictionary<string, Type>();
            foreach (var item in localBillLinkParams)
            {
                if (item.IsAbstract) continue;
                if (item == typeof(LocalBillLinkParamBase)) continue;
                // Each candidate class needs a public parameterless constructor. Two classes with
                // the same Key make Add throw.
                if (Activator.CreateInstance(item) is ILocalBillLinkParam type)
                {
                    linkTypes.Add(type.Key, item);
                }
            }
            LinkTypes = linkTypes;
        }

        // An unknown key throws a localized friendly exception.
        if (!LinkTypes.ContainsKey(key))
        {
            throw Oops.Bah(L.Text["没有找到对应的ILocalBillLinkParam"]);
        }

        var linkParam = (ILocalBillLinkParam)Activator.CreateInstance(LinkTypes[key])!;
        if (!isExplain)
        {
            // .Result blocks until the async call completes.
            linkParam = App.GetService<PdaLocalBillConfigService>(ServiceProvider).GetLocalBillLinkParamExplain(linkParam).Result;
        }

        return linkParam;
    }
}
