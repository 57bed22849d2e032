/*
 * Wraps the value that L.Text returns for a string key in a one-property record, so callers reach
 * the current-language text through a string extension method.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Application.Model.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Entity.Qm;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Data;
using System.Linq.Expressions;

namespace Lanvirex.Application;

public static class LanvirexExtension
{
    /// <summary>The text in the current language (Text), as L.Text gives it</summary>
    public static LocalizedText Localize(this string source) => new(L.Text[source]);

    /// <summary>
    /// Being a record, two LocalizedText values with the same Text compare equal.
    /// </summary>
    public sealed record LocalizedText(string Text);
}
