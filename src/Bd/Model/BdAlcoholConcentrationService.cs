/*
 * Builds the code and name of each alcohol concentration row from its temperature and
 * concentration, on both add and update, before the base hooks run.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAlcoholConcentrationService : BaseBdModelStdService<BdAlcoholConcentration>
    {
        public BdAlcoholConcentrationService(IServiceProvider serviceProvider,
            SqlSugarRepository<BdAlcoholConcentration> rep) :
            base(serviceProvider, rep)
        {
        }

        protected override void OnBeforeAdd(BdAlcoholConcentration entity)
        {
            // Set before calling base so the base hook sees the derived values. Temperature 20 and
            // Concentration 52 give "20_52".
            entity.Number = $"{entity.Temperature}_{entity.Concentration}";
            entity.Name = $"{entity.Temperature}_{entity.Concentration}";
            base.OnBeforeAdd(entity);
        }

        protected override void OnBeforeUpdate(BdAlcoholConcentration entity)
        {
            // Recomputed on update so that an edit to Temperature or Concentration also changes
            // the code and name.
            entity.Number = $"{entity.Temperature}_{entity.Concentration}";
            entity.Name = $"{entity.Temperature}_{entity.Concentration}";
            base.OnBeforeUpdate(entity);
        }
    }
}
