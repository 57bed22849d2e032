// Stand-in for Furion's App: the program's assemblies and types, its services, configuration, environment and current user.
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Furion;

public static class App
{
    /// <summary>The program's own assemblies (project references, not framework or packages).</summary>
    public static IReadOnlyList<Assembly> Assemblies { get; private set; } = [];
    /// <summary>The public types of those assemblies that are not marked [SuppressSniffer].</summary>
    public static IReadOnlyList<Type> EffectiveTypes { get; private set; } = [];
    public static IConfiguration Configuration { get; internal set; }
    public static IWebHostEnvironment WebHostEnvironment { get; internal set; }
    public static IServiceProvider RootServices { get; internal set; }

    public static HttpContext HttpContext => RootServices?.GetService<IHttpContextAccessor>()?.HttpContext;
    public static ClaimsPrincipal User => HttpContext?.User;

    private static IServiceProvider Current(IServiceProvider serviceProvider) => serviceProvider ?? HttpContext?.RequestServices ?? RootServices;

    public static T GetService<T>(IServiceProvider serviceProvider = null) where T : class => Current(serviceProvider)?.GetService<T>();
    public static object GetService(Type type, IServiceProvider serviceProvider = null) => Current(serviceProvider)?.GetService(type);
    public static T GetRequiredService<T>(IServiceProvider serviceProvider = null) where T : class => Current(serviceProvider).GetRequiredService<T>();
    public static object GetRequiredService(Type type, IServiceProvider serviceProvider = null) => Current(serviceProvider).GetRequiredService(type);
    public static IEnumerable<T> GetServices<T>(IServiceProvider serviceProvider = null) where T : class => Current(serviceProvider)?.GetServices<T>() ?? [];

    /// <summary>The configuration section at path bound to T (a plain value for simple types).</summary>
    public static T GetConfig<T>(string path, bool loadPostConfigure = false)
    {
        var section = Configuration?.GetSection(path);
        return section == null ? default : section.Get<T>();
    }

    /// <summary>The options from the container; before it is built (during ConfigureServices), bound from the section named after the class without "Options".</summary>
    public static TOptions GetOptions<TOptions>(IServiceProvider serviceProvider = null) where TOptions : class, new()
    {
        if (Current(serviceProvider) != null) return GetService<IOptions<TOptions>>(serviceProvider)?.Value;
        var name = typeof(TOptions).Name;
        if (name.EndsWith("Options", StringComparison.Ordinal) && name.Length > 7) name = name[..^7];
        return Configuration?.GetSection(name).Get<TOptions>() ?? new TOptions();
    }

    /// <summary>Finds the program's assemblies: the project libraries of the entry's dependency context and what they reference.</summary>
    internal static void Scan(Assembly entry)
    {
        var found = new Dictionary<string, Assembly>();
        void Add(Assembly a)
        {
            if (a == null || a.IsDynamic || IsOutside(a.GetName().Name) || !found.TryAdd(a.GetName().Name, a)) return;
            foreach (var r in a.GetReferencedAssemblies().Where(r => !IsOutside(r.Name)))
                try { Add(Assembly.Load(r)); } catch (FileNotFoundException) { }
        }
        Add(entry);
        foreach (var name in ProjectLibraries(entry))
            try { Add(Assembly.Load(new AssemblyName(name))); } catch (FileNotFoundException) { }
        Assemblies = found.Values.ToList();
        EffectiveTypes = Assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => t.IsPublic || t.IsNestedPublic).Where(t => !t.IsDefined(typeof(SuppressSnifferAttribute), false)).ToList();
    }

    // The "project" libraries of the deps.json files of the running app and of the entry assembly.
    private static IEnumerable<string> ProjectLibraries(Assembly entry)
    {
        var files = (AppContext.GetData("APP_CONTEXT_DEPS_FILES") as string ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
        if (!string.IsNullOrEmpty(entry.Location)) files.Add(Path.ChangeExtension(entry.Location, ".deps.json"));
        foreach (var file in files.Where(File.Exists).Distinct())
        {
            using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file));
            if (!doc.RootElement.TryGetProperty("libraries", out var libs)) continue;
            foreach (var lib in libs.EnumerateObject())
                if (lib.Value.TryGetProperty("type", out var type) && type.GetString() == "project") yield return lib.Name.Split('/')[0];
        }
    }

    private static bool IsOutside(string name) =>
        name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal)
        || name is "netstandard" or "mscorlib" || name.StartsWith("testhost", StringComparison.OrdinalIgnoreCase) || name.StartsWith("xunit", StringComparison.OrdinalIgnoreCase);
}
