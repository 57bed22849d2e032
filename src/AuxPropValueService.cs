namespace Lanvirex.Application;

/// <summary>
/// Aux property value filling: bill lines may carry an aux property combination (BdAuxPropValue with its
/// number and name) instead of its id. The id of the combination with that number is filled in;
/// a combination not yet stored is saved first when saveNew is set, else the line keeps no id.
/// </summary>
public static class AuxPropValueService
{
    public static void FillAndSaveValue<T>(IEnumerable<T> entries, string materialIdName = "MaterialId", string auxPropValueIdName = "AuxPropValueId", string auxPropValueName = "AuxPropValue", bool saveNew = true)
    {
        if (entries == null)
            return;
        var idProp = typeof(T).GetProperty(auxPropValueIdName);
        var valueProp = typeof(T).GetProperty(auxPropValueName);
        if (idProp == null || valueProp == null || typeof(T).GetProperty(materialIdName) == null)
            throw new ArgumentException($"{typeof(T).Name}: {materialIdName}, {auxPropValueIdName}, {auxPropValueName}");
        var pending = entries.Select(u => (Entry: u, Value: valueProp.GetValue(u) as BdAuxPropValue))
            .Where(u => u.Value != null && !string.IsNullOrEmpty(u.Value.Number) && (idProp.GetValue(u.Entry) as long? ?? 0) == 0)
            .ToList();
        if (pending.Count == 0)
            return;
        var rep = App.GetService<SqlSugarRepository<BdAuxPropValue>>();
        var numbers = pending.Select(u => u.Value.Number).Distinct().ToList();
        var stored = rep.GetList(u => numbers.Contains(u.Number));
        foreach (var (entry, value) in pending)
        {
            var auxPropValue = stored.FirstOrDefault(u => u.Number == value.Number);
            if (auxPropValue == null && saveNew)
            {
                auxPropValue = new BdAuxPropValue { Number = value.Number, Name = value.Name ?? value.Number };
                auxPropValue.Id = rep.InsertReturnSnowflakeId(auxPropValue);
                stored.Add(auxPropValue);
            }
            if (auxPropValue != null)
                idProp.SetValue(entry, auxPropValue.Id);
        }
    }
}
