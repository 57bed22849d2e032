// Stand-in for Furion's startup: finds the AppStartup classes and runs their ConfigureServices/Configure around the host.
using System.Reflection;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Furion;
using Furion.ConfigurableOptions;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.UnifyResult;

namespace Furion
{
    /// <summary>Base of the classes whose ConfigureServices(IServiceCollection) and Configure(IApplicationBuilder, ...) run at start.</summary>
    public abstract class AppStartup { }

    /// <summary>Orders the startups: the higher Order runs first.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AppStartupAttribute(int order) : Attribute
    {
        public int Order { get; } = order;
    }

    internal static class Startups
    {
        public static List<AppStartup> Instances { get; } = [];

        /// <summary>The startups by [AppStartup] order, then the framework's before the assemblies built on it.</summary>
        public static void Find()
        {
            var types = App.EffectiveTypes.Where(t => t.IsClass && !t.IsAbstract && typeof(AppStartup).IsAssignableFrom(t));
            Instances.Clear();
            Instances.AddRange(types.OrderByDescending(t => t.GetCustomAttribute<AppStartupAttribute>()?.Order ?? 0)
                .ThenBy(t => Depth(t.Assembly, []))
                .Select(t => (AppStartup)Activator.CreateInstance(t)));
        }

        // How many of the program's assemblies an assembly builds on.
        private static int Depth(Assembly assembly, HashSet<string> seen)
        {
            var own = App.Assemblies.ToDictionary(a => a.GetName().Name);
            foreach (var r in assembly.GetReferencedAssemblies())
                if (own.TryGetValue(r.Name, out var a) && seen.Add(r.Name)) Depth(a, seen);
            return seen.Count;
        }

        /// <summary>Calls a startup method, its parameters taken from the given values or the services.</summary>
        public static void Invoke(object target, MethodInfo method, IServiceProvider services, params object[] given)
        {
            var args = method.GetParameters().Select(p => given.FirstOrDefault(p.ParameterType.IsInstanceOfType)
                ?? services?.GetRequiredService(p.ParameterType)).ToArray();
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); }
        }
    }

    /// <summary>Runs the startups' Configure first, then routing, authentication and the mapped controllers around the app's own pipeline.</summary>
    internal sealed class AppStartupFilter : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            App.RootServices = app.ApplicationServices;
            foreach (var startup in Startups.Instances)
                foreach (var method in startup.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Configure"))
                    Startups.Invoke(startup, method, app.ApplicationServices, app, App.WebHostEnvironment);
            // A startup that routes itself keeps its own endpoints.
            var routed = app.Properties.ContainsKey("__EndpointRouteBuilder");
            if (!routed)
            {
                app.UseRouting();
                if (app.ApplicationServices.GetService<IAuthenticationSchemeProvider>() != null) app.UseAuthentication();
                app.UseAuthorization();
            }
            next(app);
            if (!routed) app.UseEndpoints(e => e.MapControllers());
        };
    }
}

namespace Microsoft.AspNetCore.Builder
{
    public static class FurionWebApplicationBuilderExtensions
    {
        /// <summary>Scans the program's assemblies, registers its services and dynamic API, and runs its AppStartup classes.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static WebApplicationBuilder Inject(this WebApplicationBuilder builder)
        {
            // A host built before in this process (e.g. an earlier test host) hands over nothing.
            App.RootServices = null;
            App.Scan(Assembly.GetCallingAssembly());
            App.Configuration = builder.Configuration;
            App.WebHostEnvironment = builder.Environment;
            // Services are also taken from the root outside requests (App.GetService), as Furion allows.
            builder.Host.UseDefaultServiceProvider(o => { o.ValidateScopes = false; o.ValidateOnBuild = false; });
            var services = builder.Services;
            services.AddHttpContextAccessor();
            services.AddControllers().AddInject();
            services.AddDependencyInjection(App.EffectiveTypes);
            foreach (var type in App.EffectiveTypes.Where(t => DynamicApiControllerFeatureProvider.IsDynamic(t))) services.TryAddTransient(type);
            foreach (var type in App.EffectiveTypes.Where(t => t.IsClass && !t.IsAbstract && typeof(IConfigurableOptions).IsAssignableFrom(t)))
                ConfigurableOptionsServiceCollectionExtensions.Bind(services, type);
            // The envelope's provider, when the program has one and no startup registers another.
            var provider = App.EffectiveTypes.FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(IUnifyResultProvider).IsAssignableFrom(t));
            if (provider != null) services.TryAddSingleton(typeof(IUnifyResultProvider), provider);
            services.TryAddSingleton<Furion.HttpRemote.IHttpRemoteService, Furion.HttpRemote.HttpRemoteService>();
            services.AddSingleton<IStartupFilter, AppStartupFilter>();

            Startups.Find();
            foreach (var startup in Startups.Instances)
                foreach (var method in startup.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "ConfigureServices"))
                    Startups.Invoke(startup, method, null, services);
            return builder;
        }

        /// <summary>Adds the dynamic API, the envelope filters and the controller activator to MVC (once).</summary>
        public static IMvcBuilder AddInject(this IMvcBuilder mvc)
        {
            if (mvc.Services.Any(s => s.ServiceType == typeof(DynamicApiControllerConvention))) return mvc;
            mvc.Services.AddSingleton<DynamicApiControllerConvention>();
            mvc.PartManager.FeatureProviders.Add(new DynamicApiControllerFeatureProvider());
            foreach (var assembly in App.Assemblies.Where(a => !mvc.PartManager.ApplicationParts.OfType<Microsoft.AspNetCore.Mvc.ApplicationParts.AssemblyPart>().Any(p => p.Assembly == a)))
                mvc.PartManager.ApplicationParts.Add(new Microsoft.AspNetCore.Mvc.ApplicationParts.AssemblyPart(assembly));
            mvc.Services.Replace(ServiceDescriptor.Transient<IControllerActivator, ServiceFirstControllerActivator>());
            mvc.Services.Configure<MvcOptions>(o =>
            {
                o.Conventions.Add(new DynamicApiControllerConvention());
                o.Filters.Add(new UnifyResultFilter());
                o.Filters.Add(new UnifyExceptionFilter());
            });
            return mvc;
        }

        /// <summary>AddInject with TProvider as the envelope's provider.</summary>
        public static IMvcBuilder AddInjectWithUnifyResult<TProvider>(this IMvcBuilder mvc) where TProvider : class, IUnifyResultProvider
        {
            mvc.Services.AddUnifyResult<TProvider>();
            return mvc.AddInject();
        }

        public static IServiceCollection AddUnifyResult<TProvider>(this IServiceCollection services) where TProvider : class, IUnifyResultProvider
        {
            services.Replace(ServiceDescriptor.Singleton<IUnifyResultProvider, TProvider>());
            return services;
        }
    }
}
