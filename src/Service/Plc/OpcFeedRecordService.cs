/*
 * Manages OpcFeedRecord data through the base service: it sets the default search columns and the
 * listed fields. Records added here are forced to be manual. Updates are rejected for automatic
 * records and for records without a tank point id.
 */
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity.Plc;

namespace Lanvirex.Application.Service.Plc
{
	/// <summary>
	/// OpcFeedRecord 数据管理服务
	/// </summary>
	[ApiDescriptionSettings("OpcUa服务", Name = "OpcFeedRecord", Order = 100)]
    public class OpcFeedRecordService:LanvirexBaseService<OpcFeedRecord>,IDynamicApiController
    {
        public OpcFeedRecordService(IServiceProvider serviceProvider, SqlSugarRepository<OpcFeedRecord> rep) : base(serviceProvider, rep)
        {
            
        }
        /// <summary>
        /// Text fields use Like with an input box; the two flags use Equals with a select.
        /// </summary>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return [
                new LiteSearchColumn { FieldName =nameof(OpcFeedRecord.CurrentTankPointNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(OpcFeedRecord.CurrentTankPointName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(OpcFeedRecord.IsFinished), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
                new LiteSearchColumn { FieldName = nameof(OpcFeedRecord.IsManual), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            ];
        }

        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return [
                nameof(OpcFeedRecord.CurrentTankPointNumber),
                nameof(OpcFeedRecord.CurrentTankPointName),
                nameof(OpcFeedRecord.FeedStartTime),
                nameof(OpcFeedRecord.FeedEndTime),
                nameof(OpcFeedRecord.FeedStartStatus),
                nameof(OpcFeedRecord.FeedEndStatus),
                nameof(OpcFeedRecord.SourceTankPoint),
                nameof(OpcFeedRecord.TargetTankPoint),
                nameof(OpcFeedRecord.TargetTankLiquor),
                nameof(OpcFeedRecord.StartFeedAmount),
                nameof(OpcFeedRecord.EndFeedAmount),
                nameof(OpcFeedRecord.BatchNo), 
                nameof(OpcFeedRecord.IsFinished),
                nameof(OpcFeedRecord.IsManual),
                nameof(OpcFeedRecord.CreateTime),
            ];
        }

        protected override void OnBeforeAdd(OpcFeedRecord entity)
        {
            base.OnBeforeAdd(entity);
            // Set after the base hook so a client value cannot override it; manual records are
            // skipped by the automatic record lookup in OpcFeedRecordOpService.
            entity.IsManual = true;
            if (!entity.CurrentTankPointId.HasValue)
            {
                throw Oops.Bah("当前罐号点位不能为空");
            }
        }
        protected override void OnBeforeUpdate(OpcFeedRecord entity)
        {
            base.OnBeforeUpdate(entity);
            // Records created from OPC signals may only change through that signal handling.
            if (!entity.IsManual)
            {
                throw Oops.Bah("不能修改非人工记录");
            }
            // The tank point id is nullable on the entity but required for every save here.
            if (!entity.CurrentTankPointId.HasValue)
            {
                throw Oops.Bah("当前罐号点位不能为空");
            }
        }
    }
}
