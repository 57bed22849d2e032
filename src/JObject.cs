using Newtonsoft.Json;

namespace Lanvirex.Application;

public class JObject
{
    public object this[string key] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    public IDictionary<string, object> ToObject<TResult>() => throw new NotImplementedException();
    public static JObject Parse(string returnJsonStr) => throw new NotImplementedException();
    public void AddFirst(object arg1) => throw new NotImplementedException();
    public int Count { get; set; }
    public static object FromObject(object arg1) => throw new NotImplementedException();
    public static object Load(JsonReader reader) => throw new NotImplementedException();
    public void WriteTo(JsonWriter writer) => throw new NotImplementedException();
}
