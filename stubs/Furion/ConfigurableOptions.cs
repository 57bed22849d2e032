// Stand-in for Furion's configurable options: an IConfigurableOptions class is bound to the section named after it without "Options".
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.ConfigurableOptions
{
    /// <summary>Options bound from configuration at start.</summary>
    public interface IConfigurableOptions { }

    public static class ConfigurableOptionsServiceCollectionExtensions
    {
        /// <summary>Binds TOptions to its configuration section (class name without the "Options" suffix).</summary>
        public static IServiceCollection AddConfigurableOptions<TOptions>(this IServiceCollection services) where TOptions : class, IConfigurableOptions
        {
            var name = typeof(TOptions).Name;
            if (name.EndsWith("Options", StringComparison.Ordinal) && name.Length > 7) name = name[..^7];
            services.AddOptions<TOptions>().Bind(App.Configuration.GetSection(name));
            return services;
        }

        internal static void Bind(IServiceCollection services, Type type) =>
            typeof(ConfigurableOptionsServiceCollectionExtensions).GetMethod(nameof(AddConfigurableOptions)).MakeGenericMethod(type).Invoke(null, [services]);
    }
}
