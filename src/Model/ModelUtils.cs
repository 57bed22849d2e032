/*
 * Two reflection helpers for edit-column schemas: GetEnumValue turns an enum member name into the
 * text of its Description attribute, and GetEnumOptionSchema builds select options from system
 * dictionary data stored under an enum type's name.
 */
using Admin.NET.Core.Service;
using Admin.NET.Core;
using Lanvirex.Application.Contract;
using Lanvirex.Application.ErrorCodes;
using System.ComponentModel;
using Furion;
using Furion.FriendlyException;

namespace Lanvirex.Application.Model;

public class ModelUtils
{
    public static string GetEnumValue(string value, Type enumType)
    {
        // 获取枚举值
        var name = Enum.Parse(enumType, value);
        // Enum.Parse throws on an unknown name, and the member must carry a DescriptionAttribute,
        // or the [0] index throws.
        return ((DescriptionAttribute)enumType.GetMember(name?.ToString() ?? "")[0]
            .GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description;
    }

    public static List<EnumOptionSchema> GetEnumOptionSchema(Type type)
    {
        if (!type.IsEnum)
        {
            // Non-enum types are rejected with BarModel1000, which names the type.
            throw Oops.Bah(BarErrorCode.BarModel1000, type.Name);
        }

        // 从数据库吧数据拿出来
        List<EnumOptionSchema> options = App.GetService<SysDictDataService>()
            .GetDataList(type.Name).GetAwaiter().GetResult().Select(item =>
        {
            // The dictionary data is awaited synchronously. Each entry's multilingual name is
            // preferred as the label, with Label as the fallback, and each Value must convert to
            // an Int32.
            var lang = MultiLangUtil.GetMultiLangValue(item.MultiLangName);

            return new EnumOptionSchema()
            {
                Label = lang ?? item.Label,
                Name = item.Code,
                Value = Convert.ToInt32(item.Value)
            };
        }).ToList();


        return options;
    }
}
