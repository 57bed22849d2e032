// Stand-in for Furion's dependency injection: classes marked ITransient/IScoped/ISingleton are registered as themselves, their interfaces and their name.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Furion.DependencyInjection
{
    /// <summary>Base of the lifetime markers.</summary>
    public interface IPrivateDependency { }
    public interface ITransient : IPrivateDependency { }
    public interface IScoped : IPrivateDependency { }
    public interface ISingleton : IPrivateDependency { }

    public enum InjectionActions { Add, TryAdd }

    public enum InjectionPatterns { Self, FirstInterface, SelfWithFirstInterface, ImplementedInterfaces, All }

    /// <summary>How a marked class is registered; Named gives the name it is resolved by.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InjectionAttribute : Attribute
    {
        public InjectionAttribute(params Type[] exceptInterfaces) { ExceptInterfaces = exceptInterfaces ?? []; }
        public InjectionAttribute(InjectionActions action, params Type[] exceptInterfaces) : this(exceptInterfaces) { Action = action; }
        public InjectionActions Action { get; set; } = InjectionActions.Add;
        /// <summary>
        /// This attribute has no Proxy setting, and no class is wrapped in a DispatchProxy here,
        /// while Furion's Injection can name one for AOP.
        /// </summary>
        public InjectionPatterns Pattern { get; set; } = InjectionPatterns.All;
        public string Named { get; set; }
        public int Order { get; set; }
        public Type[] ExceptInterfaces { get; set; }
    }

    /// <summary>Resolves services registered under a name ([Injection(Named = ...)] or the class name).</summary>
    public interface INamedServiceProvider<TService> where TService : class
    {
        TService GetService(string serviceName);
        TService GetService<ILifetime>(string serviceName) where ILifetime : IPrivateDependency;
        TService GetRequiredService<ILifetime>(string serviceName) where ILifetime : IPrivateDependency;
    }

    internal sealed class NamedServiceProvider<TService>(IServiceProvider services, NamedServices named) : INamedServiceProvider<TService> where TService : class
    {
        public TService GetService(string serviceName) => named.Resolve(services, serviceName, typeof(TService)) as TService;
        public TService GetService<ILifetime>(string serviceName) where ILifetime : IPrivateDependency => GetService(serviceName);
        public TService GetRequiredService<ILifetime>(string serviceName) where ILifetime : IPrivateDependency =>
            GetService(serviceName) ?? throw new InvalidOperationException($"No service of type {typeof(TService).Name} is named '{serviceName}'.");
    }

    /// <summary>Name to classes of every marked class (one name may stand for classes of different services).</summary>
    internal sealed class NamedServices
    {
        public Dictionary<string, List<Type>> Types { get; } = new(StringComparer.Ordinal);
        public void Add(string name, Type type) { if (!Types.TryGetValue(name, out var l)) Types[name] = l = []; l.Remove(type); l.Add(type); }
        /// <summary>The class last registered under the name that is a <paramref name="service"/> (any when null).</summary>
        public object Resolve(IServiceProvider services, string name, Type service = null)
        {
            var type = name != null && Types.TryGetValue(name, out var l) ? l.LastOrDefault(t => service == null || service.IsAssignableFrom(t)) : null;
            return type == null ? null : services.GetService(type);
        }
    }

    public static class DependencyInjectionServiceCollectionExtensions
    {
        private static readonly Type[] Markers = [typeof(IPrivateDependency), typeof(ITransient), typeof(IScoped), typeof(ISingleton)];

        /// <summary>Registers every marked class of the given types.</summary>
        public static IServiceCollection AddDependencyInjection(this IServiceCollection services, IEnumerable<Type> types)
        {
            var named = new NamedServices();
            services.AddSingleton(named);
            services.TryAddTransient(typeof(INamedServiceProvider<>), typeof(NamedServiceProvider<>));
            services.AddTransient<Func<string, ITransient, object>>(sp => (name, _) => named.Resolve(sp, name));
            services.AddTransient<Func<string, IScoped, object>>(sp => (name, _) => named.Resolve(sp, name));
            services.AddTransient<Func<string, ISingleton, object>>(sp => (name, _) => named.Resolve(sp, name));

            var marked = types.Where(t => t.IsClass && !t.IsAbstract && typeof(IPrivateDependency).IsAssignableFrom(t) && !t.IsDefined(typeof(SuppressSnifferAttribute), false))
                .Select(t => (Type: t, Injection: t.GetCustomAttribute<InjectionAttribute>() ?? new InjectionAttribute()))
                .OrderBy(x => x.Injection.Order);
            foreach (var (type, injection) in marked)
            {
                var lifetime = typeof(ISingleton).IsAssignableFrom(type) ? ServiceLifetime.Singleton
                    : typeof(IScoped).IsAssignableFrom(type) ? ServiceLifetime.Scoped : ServiceLifetime.Transient;
                // Every interface outside the System namespaces is registered here, including ones
                // from Microsoft or other packages, while Furion takes only interfaces from the
                // program's own assemblies.
                var interfaces = type.GetInterfaces()
                    .Where(i => !Markers.Contains(i) && !injection.ExceptInterfaces.Contains(i) && i.Namespace?.StartsWith("System") != true
                        && i.FullName != "Furion.DynamicApiController.IDynamicApiController")
                    .Select(i => type.IsGenericTypeDefinition ? OpenInterface(type, i) : i).Where(i => i != null).ToList();
                var serviceTypes = injection.Pattern switch
                {
                    InjectionPatterns.Self => [type],
                    InjectionPatterns.FirstInterface => interfaces.Take(1).ToList(),
                    InjectionPatterns.SelfWithFirstInterface => interfaces.Take(1).Prepend(type).ToList(),
                    InjectionPatterns.ImplementedInterfaces => interfaces,
                    _ => interfaces.Prepend(type).ToList(),
                };
                foreach (var serviceType in serviceTypes)
                {
                    // The class itself is made once; its interfaces hand out that registration.
                    var descriptor = serviceType == type || type.IsGenericTypeDefinition
                        ? new ServiceDescriptor(serviceType, type, lifetime)
                        : new ServiceDescriptor(serviceType, sp => sp.GetRequiredService(type), lifetime);
                    if (injection.Action == InjectionActions.TryAdd) services.TryAdd(descriptor); else services.Add(descriptor);
                }
                if (!type.IsGenericTypeDefinition) named.Add(injection.Named ?? type.Name, type);
            }
            return services;
        }

        // An open generic class can stand for an interface only when the interface takes exactly its type parameters.
        private static Type OpenInterface(Type type, Type i) =>
            i.IsGenericType && i.GetGenericArguments().SequenceEqual(type.GetGenericArguments()) ? i.GetGenericTypeDefinition() : null;
    }
}

namespace System
{
    /// <summary>Keeps a class out of Furion's scanning.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Method)]
    public sealed class SuppressSnifferAttribute : Attribute { }
}
