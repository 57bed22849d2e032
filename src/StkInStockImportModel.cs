/*
 * Builds the list of importable fields for inbound stock documents. It takes the field list from
 * the default stock import model and drops every field whose declaring type is
 * StkInStockBarcodeEntry, so barcode entry lines cannot be imported.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    /// <summary>
    /// 单据模型 - 入库单
    /// </summary>
    public class StkInStockImportModel : StkDefaultImportModel
    {
        /// <summary>
        /// 获取实体导入信息
        /// </summary>
        /// <param name="entityMaintenance"></param>
        /// <param name="entityType"></param>
        /// <param name="parentPropName"></param>
        /// <param name="parentPropDescription"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
        {
            var result = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);
            // The filter checks the declaring type, not the property name, so it removes that
            // entry's fields at any nesting level the base returns.
            result.RemoveAllWhere(u => u.DeclareType == typeof(StkInStockBarcodeEntry));
            return result;
        }
    }
}
