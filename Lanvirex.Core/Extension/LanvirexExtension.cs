/*
 * Two string helpers. One turns a dictionary into JSON with Newtonsoft default settings. The other
 * is a test that is true only for null or empty text, so whitespace still counts as a value.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using SqlSugar;
using System.Reflection.Emit;

namespace Lanvirex.Core.Extension;

public static class LanvirexExtension
{
    public static string ToJson(this Dictionary<string, string> source) => Newtonsoft.Json.JsonConvert.SerializeObject(source);
    public static bool IsNull(this string source) => string.IsNullOrEmpty(source);
}
