/*
 * Stores and reads each user's preferred production line as a JSON record in a shared per-user
 * config table, keyed by two fixed key strings and the current user id. Get loads that record,
 * reads the line id out of the JSON and looks up the line's id, number and name, ignoring deleted
 * lines. Save checks that the line exists before it inserts or updates the record, and a null or
 * non-positive id deletes the record instead. Both endpoints return the line lookup, or null when
 * there is none.
 */
using Lanvirex.Application.Service.Contract;
using Newtonsoft.Json;

namespace Lanvirex.Application;

/// <summary>
/// 产线偏好配置服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdLinePreference", Order = 100)]
public class PrdLinePreferenceService(SqlSugarRepository<SysModelPdaBarUc> preferenceRep, SqlSugarRepository<PrdLine> prdLineRep) : IDynamicApiController, ITransient
{
    /// <summary>
    /// Together with OtherKey and the user id, this picks out the one record that holds this
    /// preference.
    /// </summary>
    private const string ModelKey = "pcWebPrdLinePreference";
    private const string OtherKey = "selectedPrdLine";

    private readonly SqlSugarRepository<SysModelPdaBarUc> _preferenceRep = preferenceRep;
    private readonly SqlSugarRepository<PrdLine> _prdLineRep = prdLineRep;

    /// <summary>
    /// If the claim is missing, the value falls back to 0, so reads and writes then use records
    /// stored under user id 0.
    /// </summary>
    private long CurUserId => long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");

    /// <summary>
    /// 获取当前用户产线偏好
    /// </summary>
    /// <returns></returns>
    [HttpGet("get")]
    public async Task<LookupOutput> Get()
    {
        var config = await GetPreferenceConfigAsync();
        if (string.IsNullOrWhiteSpace(config?.ModelContent))
        {
            return null;
        }

        var prdLinePreference = JsonConvert.DeserializeObject<PrdLinePreferenceConfig>(config.ModelContent);
        // If the saved line has been deleted since it was chosen, this returns null and leaves the
        // stored record as it is.
        return await GetPrdLineOutputAsync(prdLinePreference?.PrdLineId);
    }

    /// <summary>
    /// 保存当前用户产线偏好
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("save")]
    public async Task<LookupOutput> Save(PrdLinePreferenceSaveInput input)
    {
        // A null, zero or negative id means "clear the preference", so an existing record is
        // deleted rather than saved with an invalid id.
        if (input.PrdLineId is null or <= 0)
        {
            var preferenceConfig = await GetPreferenceConfigAsync();
            if (preferenceConfig is not null)
            {
                await _preferenceRep.DeleteAsync(preferenceConfig);
            }

            return null;
        }

        // The existence check comes before any write, so a record is never created or changed to
        // point at a missing or deleted line.
        var prdLine = await GetPrdLineOutputAsync(input.PrdLineId);
        if (prdLine is null)
        {
            throw Oops.Bah("产线不存在或已删除");
        }

        var json = JsonConvert.SerializeObject(new PrdLinePreferenceConfig
        {
            PrdLineId = input.PrdLineId
        });
        // A null result means the user has no record yet, so one is inserted; otherwise only its
        // JSON content is replaced.
        var model = await GetPreferenceConfigAsync();
        if (model is null)
        {
            model = new SysModelPdaBarUc
            {
                ModelKey = ModelKey,
                OtherKey = OtherKey,
                UserId = CurUserId,
                ModelContent = json
            };
            await _preferenceRep.InsertAsync(model);
        }
        else
        {
            model.ModelContent = json;
            await _preferenceRep.UpdateAsync(model);
        }

        return prdLine;
    }

    private Task<SysModelPdaBarUc> GetPreferenceConfigAsync()
    {
        // Callers treat a null result as no saved preference.
        return _preferenceRep.AsQueryable().Where(u => u.ModelKey == ModelKey && u.OtherKey == OtherKey && u.UserId == CurUserId).FirstAsync();
    }

    private Task<LookupOutput> GetPrdLineOutputAsync(long? prdLineId)
    {
        // Invalid ids return a completed null task without querying the database.
        if (prdLineId is null or <= 0)
        {
            return Task.FromResult<LookupOutput>(null);
        }

        return _prdLineRep.AsQueryable().Where(u => u.Id == prdLineId && u.IsDelete == false)
                          .Select(u => new LookupOutput
                          {
                              Id = u.Id,
                              Number = u.Number,
                              Name = u.Name
                          })
                          .FirstAsync();
    }

    /// <summary>
    /// 产线偏好配置
    /// </summary>
    private sealed class PrdLinePreferenceConfig : IModelUserConfig
    {
        /// <summary>
        /// 产线 ID
        /// </summary>
        public long? PrdLineId { get; set; }
    }
}

public class PrdLinePreferenceSaveInput
{
    /// <summary>
    /// 产线 ID
    /// </summary>
    public long? PrdLineId { get; set; }
}
