/*
 * Adds warehouse, area and owner filters to a SqlSugar client, each only when the named property
 * exists on its entity type (warehouse on TS, area and owner on TSE). Each name is parsed into a
 * selector lambda, and the same client is returned.
 */
using System;
using SqlSugar;
using System.Linq.Dynamic.Core;

namespace Lanvirex.Application.Pda.LocalBill;

public static class PdaSqlSugarExtension
{
    public static ISqlSugarClient AddPdaFilter<TS, TSE>(this ISqlSugarClient client, IServiceProvider serviceProvider, string warehouseId, string whAreaId, string ownerId)
    {
        if (IsExistProperty<TS>(warehouseId))
        {
            client.AddWarehouseFilter<TS>(serviceProvider, DynamicExpressionParser.ParseLambda<TS, object>(new ParsingConfig(), true, warehouseId));
        }
        if (IsExistProperty<TSE>(whAreaId))
        {
            client.AddWhAreaFilter<TSE>(serviceProvider, DynamicExpressionParser.ParseLambda<TSE, object>(new ParsingConfig(), true, whAreaId));
        }
        if (IsExistProperty<TSE>(ownerId))
        {
            client.AddOwnerFilter<TSE>(serviceProvider, DynamicExpressionParser.ParseLambda<TSE, object>(new ParsingConfig(), true, ownerId));
        }
        return client;
    }

    /// <summary>
    /// Matches public properties by exact, case-sensitive name; a null name throws.
    /// </summary>
    private static bool IsExistProperty<T>(string propertyName)
    {
        var propertyInfo = typeof(T).GetProperty(propertyName);
        return propertyInfo != null;
    }
}
