/*
 * Defines the screen, the service and the spreadsheet import rules for ZfSpotCheckSample records.
 * The model's ServiceType points at ZfSpotCheckSampleService, which copies Barcode into Number and
 * Name on add and update and rejects a barcode already held by another row. That service supplies
 * ZfImportModel, which ignores audit and framework fields, fixes the date format, drops the
 * Required rule from Number and Name, and sets a group level on four business fields. Equipment
 * and Status are shown and edited through the ZfEquipment and ZfStatus enums.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Zf;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Zf;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Bd.Model;

public class ZfSpotCheckSampleModel : BaseBdModel, ITransient
{
    /// <summary>
    /// Only barcode and part number can be searched, and both are plain inputs.
    /// </summary>
    public override List<BdSearchSchema> Search { get; set; } = new List<BdSearchSchema>()
    {
        new BdSearchSchema()
        {
            Prop = nameof(ZfSpotCheckSample.Barcode), Label = "二维码",
        },
        new BdSearchSchema()
        {
            Prop = nameof(ZfSpotCheckSample.PartNumber), Label = "料号"
        },
    };

    /// <summary>
    /// Every column is sortable and Barcode is the link column. Equipment and Status display
    /// through their enum types.
    /// </summary>
    public override List<BdColumnSchema> Columns { get; set; } = new List<BdColumnSchema>()
    {
        new BdColumnSchema()
        {
            Field = nameof(ZfSpotCheckSample.Barcode),
            Title = "二维码",
            Sortable=true,
            IsLink=true,
        },
        new BdColumnSchema()
        {
            Field = nameof(ZfSpotCheckSample.PartNumber),
            Title = "料号",
            Sortable=true
        },
        new BdColumnSchema()
        {
            Field = nameof(ZfSpotCheckSample.Equipment),
            Title = "设备",
            Sortable=true,
            OptionEnum=typeof(ZfEquipment),
        },
        new BdColumnSchema()
        {
            Field = nameof(ZfSpotCheckSample.InspectionDescription),
            Title = "检测说明",
            Sortable=true
        },
        new BdColumnSchema()
        {
            Field = nameof(ZfSpotCheckSample.Status),
            Title = "样件状态",
            Sortable=true,
            OptionEnum=typeof(ZfStatus),
        },
    };

    /// <summary>
    /// None of the five fields is read-only. Equipment and Status use Select inputs whose options
    /// come from their enums.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
        new BdEditColumnSchema()
        {
            Prop = nameof(ZfSpotCheckSample.Barcode),
            Label = "二维码",
            Col=2,
        },
        new BdEditColumnSchema()
        {
            Prop = nameof(ZfSpotCheckSample.PartNumber),
            Label = "料号",
            Col=2,
        },
        new BdEditColumnSchema()
        {
            Prop = nameof(ZfSpotCheckSample.Equipment),
            Label = "设备",
            Col=2,
            Type=SchemaEditInputType.Select,
            OptionEnum=typeof(ZfEquipment),
        },
        new BdEditColumnSchema()
        {
            Prop = nameof(ZfSpotCheckSample.InspectionDescription),
            Label = "检测说明",
            Col=2
        },
        new BdEditColumnSchema()
        {
            Prop = nameof(ZfSpotCheckSample.Status),
            Label = "样件状态",
            Col=2,
            Type=SchemaEditInputType.Select,
            OptionEnum=typeof(ZfStatus),
        },
    };
    public override Type ServiceType { get; set; } = typeof(ZfSpotCheckSampleService);
    public ZfSpotCheckSampleModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

public class ZfSpotCheckSampleService : BaseBdModelStdService<ZfSpotCheckSample>, ITransient
{
    public ZfSpotCheckSampleService(IServiceProvider serviceProvider, SqlSugarRepository<ZfSpotCheckSample> rep) : base(serviceProvider, rep)
    {
    }

    protected override IImportModel GetImportModel()
    {
        return new ZfImportModel();
    }

    /// <summary>
    /// Number and Name are overwritten from Barcode before the base add runs, so any values the
    /// caller sent in them are discarded. For example, a sample with Barcode "Q1" is saved with
    /// Number "Q1" and Name "Q1".
    /// </summary>
    public override Task<long> AddAsync(ZfSpotCheckSample input)
    {
        input.Number = input.Barcode;
        input.Name = input.Barcode;
        return base.AddAsync(input);
    }
    /// <summary>
    /// Update performs the same copy, so changing the barcode also changes Number and Name.
    /// </summary>
    public override Task UpdateAsync(ZfSpotCheckSample input)
    {
        input.Number = input.Barcode;
        input.Name= input.Barcode;
        return base.UpdateAsync(input);
    }

    /// <summary>
    /// Looks for any other row, meaning one with a different Id, that has the same barcode, and
    /// stops the add with a friendly exception if it finds one. Excluding the entity's own Id lets
    /// the identical lookup serve updates, where the row would otherwise match itself.
    /// </summary>
    protected override void OnBeforeAdd(ZfSpotCheckSample entity)
    {
        var isExists = Rep.GetFirst(u => u.Barcode == entity.Barcode && u.Id != entity.Id);
        if (isExists != null)
            throw Oops.Bah($"二维码{entity.Barcode}已存在,无法添加");
    }
    /// <summary>
    /// Applies the same barcode uniqueness check as the add hook and raises the same message.
    /// </summary>
    protected override void OnBeforeUpdate(ZfSpotCheckSample entity)
    {
        var isExists = Rep.GetFirst(u => u.Barcode == entity.Barcode && u.Id != entity.Id);
        if (isExists != null)
            throw Oops.Bah($"二维码{entity.Barcode}已存在,无法添加");
    }
}

/// <summary>
/// Adjusts the list of import fields before the import type is built from it.
/// </summary>
public class ZfImportModel : DefaultImportModel
{
    protected override void BeforeBuildType(EntityInfo entityInfo, List<ImportField> importFields)
    {
        // Base-entity fields that a sheet does not supply: Id, tenant, soft-delete, and the
        // create, update, forbid, approve and cancel audit columns, plus Number, Name and
        // Description.
        var b单据体跳过字段 = new List<string>()
        {
            nameof(BdEntityBase.Number),
            nameof(BdEntityBase.Name),
            nameof(BdEntityBase.Description),
            nameof(BdEntityBase.TenantId),
            nameof(BdEntityBase.IsDelete),
            nameof(BdEntityBase.CreateTime),
            nameof(BdEntityBase.CreateUserId),
            nameof(BdEntityBase.CreateUserName),
            nameof(BdEntityBase.UpdateTime),
            nameof(BdEntityBase.UpdateUserId),
            nameof(BdEntityBase.UpdateUserName),
            nameof(BdEntityBase.ForbiddenTime),
            nameof(BdEntityBase.ForbiddenUserId),
            nameof(BdEntityBase.ForbiddenUserName),
            nameof(BdEntityBase.IsForbid),
            nameof(BdEntityBase.ApproveTime),
            nameof(BdEntityBase.ApproveUserId),
            nameof(BdEntityBase.ApproveUserName),
            nameof(BdEntityBase.CancelTime),
            nameof(BdEntityBase.CancelUserId),
            nameof(BdEntityBase.CancelUserName),
            nameof(BdEntityBase.IsCancel),
            nameof(BdEntityBase.Id),
        };

        foreach (var item in importFields)
        {
            if (b单据体跳过字段.Contains(item.FieldName))
            {
                item.ImporterHeader.IsIgnore = true;
            }
            // A field whose SugarColumn attribute has IsIgnore set is not a mapped column, so it
            // is left out of the import as well. The test compares exact types, so an attribute
            // class derived from SugarColumn is not matched.
            if (item.FieldAttributes.Any(u => u.GetType() == typeof(SugarColumn)))
            {
                var attrSugarColumn = (SugarColumn)item.FieldAttributes.First(u => u.GetType() == typeof(SugarColumn));
                if (attrSugarColumn.IsIgnore)
                {
                    item.ImporterHeader.IsIgnore = true;
                }
            }
            // DateTime and DateTimeOffset fields share one fixed format: a four-digit year, a
            // slash-separated date and a 24-hour time with seconds.
            if (item.DataType == typeof(DateTimeOffset) || item.DataType == typeof(DateTime))
            {
                item.ImporterHeader.Format = "yyyy/MM/dd HH:mm:ss";
            }
            // Number and Name are already ignored as sheet columns and the service derives them
            // from Barcode, so their Required attribute is removed. Find returns only the first
            // exact RequiredAttribute match, and that is the one removed.
            if(new[] { "Number", "Name",  }.Contains(item.FieldName))
            {
                var attrRequired = item.FieldAttributes.Find(r => r.GetType() == typeof(RequiredAttribute));
                if(attrRequired!=null)
                item.FieldAttributes.Remove(attrRequired);
            }
            // These four fields get GroupFieldLevel 0. Like the Number and Name check above, they
            // are named by string literals rather than nameof, so renaming those properties would
            // make the match stop applying.
            if(new[] { "Barcode", "PartNumber", "Equipment", "Status" }.Contains(item.FieldName))
            {
                item.GroupFieldLevel = 0;
            }
        }
    }
}
