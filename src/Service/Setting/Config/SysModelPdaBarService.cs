/*
 * Saves and loads per-user PDA model settings as JSON rows keyed by model key, current user and an
 * optional other key. The user comes from the UserId claim of the current request. GetUserConfig
 * and SetUserConfig build the same filter, so a config saved under a key pair is read back under
 * that pair.
 */
using Admin.NET.Core;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Furion.Localization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Setting.Config;

public class SysModelPdaBarService:ITransient
{
    protected long CurUserId
    {
        get
        {
            // Falls back to 0 when the claim is absent, so such calls read and write the rows of
            // user 0; a non-numeric claim makes long.Parse throw.
            return long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");
        }
    }


    protected IServiceProvider ServiceProvider { get;  }

    protected SqlSugarRepository<SysModelPdaBarUc> Rep { get; }

    public SysModelPdaBarService(IServiceProvider serviceProvider)
    {
        this.ServiceProvider = serviceProvider;
        // The repository is resolved from the provider passed in, not from the root container.
        this.Rep= App.GetRequiredService<SqlSugarRepository<SysModelPdaBarUc>>(serviceProvider);
    }



    /// <summary>
    /// Returns default(T) when no row matches. Without an other key, only rows that have none are
    /// read, as SetUserConfig writes them.
    /// </summary>
    public async  Task<T> GetUserConfig<T>(string modelKey,string otherKey=null) where T : IModelUserConfig
    {
       var c=await Rep.AsQueryable()
            .Where(r => r.ModelKey.Equals(modelKey,StringComparison.OrdinalIgnoreCase) && r.UserId==CurUserId)
            .WhereIF(!string.IsNullOrEmpty(otherKey), r => r.OtherKey.Equals(otherKey,StringComparison.OrdinalIgnoreCase))
            .WhereIF(string.IsNullOrEmpty(otherKey), r => r.OtherKey == null || r.OtherKey == "")
            .FirstAsync();


        // ModelContent holds the JSON of whatever config object was saved, so T should match that
        // saved shape.
        return c!=null? JsonConvert.DeserializeObject<T>(c.ModelContent):default(T);
    }


    /// <summary>
    /// Upserts one row per user, model key and optional other key. Without an other key, only rows
    /// that have none are matched.
    /// </summary>
    public async Task SetUserConfig(string modelKey,IModelUserConfig userConfig,string otherKey=null)
    {
        var c=await Rep.AsQueryable().Where(r=>r.ModelKey.Equals(modelKey,StringComparison.OrdinalIgnoreCase) && r.UserId == CurUserId)
           .WhereIF(!string.IsNullOrEmpty(otherKey), r => r.OtherKey.Equals(otherKey,StringComparison.OrdinalIgnoreCase))
           .WhereIF(string.IsNullOrEmpty(otherKey), r => r.OtherKey == null || r.OtherKey == "")
            .FirstAsync();
       
        // SerializeObject takes an object, so the runtime type of the config is what gets stored.
        var modelContent = JsonConvert.SerializeObject(userConfig);

        if (c == null)
        {
             c = new SysModelPdaBarUc()
             {
                ModelKey = modelKey,
                 ModelContent = modelContent,
                 UserId = CurUserId,
                 OtherKey=otherKey,
             };

            await Rep.InsertAsync(c);
        }
        else
        {
           // Only the content changes; the keys and user of the found row stay as they are.
           c.ModelContent = modelContent;
           await Rep.UpdateAsync(c);
        }


    }
}
