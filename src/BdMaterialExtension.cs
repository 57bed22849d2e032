/*
 * Reads a material's auxiliary property type numbers, which are stored as a JSON array of strings,
 * back into a list. Null, empty or whitespace text gives an empty list.
 */
using System;
using System.Collections.Generic;
using Furion.JsonSerialization;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

public static class BdMaterialExtension
{
    /// <summary>
    /// 获取辅助属性编码列表
    /// </summary>
    /// <param name="material"></param>
    /// <returns></returns>
    public static List<string> GetAuxPropTypeNumberList(this BdMaterial material)
    {
        if (String.IsNullOrWhiteSpace(material.AuxPropTypeNumbers))
            return [];

        return JSON.Deserialize<List<string>>(material.AuxPropTypeNumbers)!;
    }
}
