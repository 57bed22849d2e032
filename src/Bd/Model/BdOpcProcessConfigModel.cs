/*
 * Describes the edit form for OPC process configurations, handled by the generic standard service
 * for OpcProcessConfig. Six of its columns pick data points through lookups keyed to
 * BdOpcDataSettingModel. They cover feed start and end, source and target tank, real-time feed
 * amount and target tank liquor. BatchOperationType is chosen from its enum, and only Name is
 * required.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application.Bd.Model
{
    public class BdOpcProcessConfigModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// Each point column is a separate lookup, so one configuration can name up to six
        /// different data point settings. Nothing in these columns forbids naming the same setting
        /// more than once.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<OpcProcessConfig>);

        // 编辑列
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // Unlike Name, none of the six point lookups or BatchOperationType sets
                // IsRequired, so this form leaves them optional.
                Prop = "Number",
                Label = L.Text["编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "Name",
                Label = L.Text["名称"],
                IsRequired = true,
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "StartFeedPoint",
                Label = L.Text["进酒开始点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "EndFeedPoint",
                Label = L.Text["进酒结束点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "SourceTankPoint",
                Label = L.Text["源罐号点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "TargetTankPoint",
                Label = L.Text["目标罐号点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "RealTimeFeedAmountPoint",
                Label = L.Text["实时进料量点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "TargetTankLiquorPoint",
                Label = L.Text["目标罐酒品点位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdOpcDataSettingModel"
            },
            new BdEditColumn
            {
                Prop = "BatchOperationType",
                Label = L.Text["批次操作类型"],
                Col = 4,
                Type = SchemaEditInputType.OptionEnum,
                OptionEnum = typeof(BatchOperationType)
            },
            new BdEditColumn
            {
                Prop = "Description",
                Label = L.Text["描述"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
        };

        public BdOpcProcessConfigModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
