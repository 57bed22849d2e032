// Stand-in for Furion's dynamic API: each IDynamicApiController becomes an MVC controller routed api/{name}/{action}.
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.DynamicApiController
{
    /// <summary>Marks a class whose public methods are HTTP actions.</summary>
    public interface IDynamicApiController { }

    /// <summary>Name (route segment), groups and order of a dynamic API controller or action.</summary>
    // Several parts of one partial class may each carry it.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class ApiDescriptionSettingsAttribute : ApiExplorerSettingsAttribute
    {
        public ApiDescriptionSettingsAttribute() { }
        public ApiDescriptionSettingsAttribute(bool enabled) { IgnoreApi = !enabled; }
        public ApiDescriptionSettingsAttribute(params string[] groups) { Groups = groups; }
        public ApiDescriptionSettingsAttribute(string groupName) { Groups = [groupName]; }
        public string Name { get; set; }
        public string[] Groups { get; set; }
        public string Tag { get; set; }
        public string[] Tags { get; set; }
        public string Module { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// KeepName and KeepVerb are never read in this stub, so the convention strips verb
        /// prefixes and suffixes regardless of them, whereas Furion keeps the name or the verb in
        /// the route when they are set.
        /// </summary>
        public bool KeepName { get; set; }
        public bool KeepVerb { get; set; }
    }

    /// <summary>Counts IDynamicApiController classes (not those marked [NonController]) as controllers beside MVC's own.</summary>
    internal sealed class DynamicApiControllerFeatureProvider : ControllerFeatureProvider
    {
        protected override bool IsController(TypeInfo type) => IsDynamic(type) || base.IsController(type);

        internal static bool IsDynamic(Type type) =>
            type.IsClass && type.IsPublic && !type.IsAbstract && !type.ContainsGenericParameters
            && typeof(IDynamicApiController).IsAssignableFrom(type) && !type.IsDefined(typeof(SuppressSnifferAttribute), false)
            && !type.IsDefined(typeof(NonControllerAttribute), true);
    }

    /// <summary>Gives dynamic API actions their routes, verbs and parameter sources.</summary>
    internal sealed class DynamicApiControllerConvention : IApplicationModelConvention
    {
        private static readonly string[] Suffixes = ["AppServices", "AppService", "ApiController", "Services", "Service", "Controller"];
        private static readonly (string Prefix, string Verb)[] Verbs =
        [
            ("Get", "GET"), ("Query", "GET"), ("Find", "GET"), ("Fetch", "GET"),
            ("Post", "POST"), ("Add", "POST"), ("Create", "POST"), ("Insert", "POST"), ("Submit", "POST"),
            ("Put", "PUT"), ("Update", "PUT"), ("Delete", "DELETE"), ("Remove", "DELETE"), ("Patch", "PATCH"),
        ];

        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers.Where(c => DynamicApiControllerFeatureProvider.IsDynamic(c.ControllerType)))
            {
                var settings = controller.ControllerType.GetCustomAttributes<ApiDescriptionSettingsAttribute>(true).FirstOrDefault();
                var name = settings?.Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = controller.ControllerType.Name;
                    var suffix = Suffixes.FirstOrDefault(s => name.Length > s.Length && name.EndsWith(s, StringComparison.Ordinal));
                    if (suffix != null) name = name[..^suffix.Length];
                }
                controller.ControllerName = CamelCase(name);
                // A [Route] on the class replaces the api/{module}/{name} prefix.
                var prefix = controller.Selectors.FirstOrDefault(s => s.AttributeRouteModel != null)?.AttributeRouteModel.Template
                    ?? string.Join('/', new[] { "api", settings?.Module, controller.ControllerName }.Where(p => !string.IsNullOrEmpty(p)));
                controller.Selectors.Clear();
                controller.Selectors.Add(new SelectorModel { AttributeRouteModel = new AttributeRouteModel(new RouteAttribute(prefix)) });
                foreach (var action in controller.Actions) ConfigureAction(action);
            }
        }

        private static void ConfigureAction(ActionModel action)
        {
            var method = action.ActionMethod;
            var actionName = method.Name;
            if (actionName.EndsWith("Async", StringComparison.Ordinal) && actionName.Length > 5) actionName = actionName[..^5];
            var (prefix, verb) = Verbs.FirstOrDefault(v => actionName.StartsWith(v.Prefix, StringComparison.Ordinal)
                && (actionName.Length == v.Prefix.Length || char.IsUpper(actionName[v.Prefix.Length])));
            if (prefix != null) actionName = actionName[prefix.Length..];
            var derived = CamelCase(actionName);

            // Http attributes give the verb and the path; without a path the name is used; without any the name's prefix gives the verb.
            var routes = new List<(string Template, string[] Verbs)>();
            foreach (var selector in action.Selectors)
            {
                var verbs = selector.ActionConstraints.OfType<HttpMethodActionConstraint>().SelectMany(c => c.HttpMethods).ToArray();
                if (verbs.Length == 0) verbs = [verb ?? "POST"];
                var template = selector.AttributeRouteModel?.Template ?? derived;
                if (!routes.Any(r => r.Template == template && r.Verbs.SequenceEqual(verbs))) routes.Add((template, verbs));
            }
            if (routes.Count == 0) routes.Add((derived, [verb ?? "POST"]));
            // An override's bare [HttpPost] beside the base method's [HttpPost("x")] makes the same route twice; keep the named one.
            if (routes.Count > 1 && routes.Any(r => r.Template != derived)) routes.RemoveAll(r => r.Template == derived && routes.Any(o => o.Template != derived && o.Verbs.SequenceEqual(r.Verbs)));

            action.Selectors.Clear();
            foreach (var (template, verbs) in routes)
            {
                var selector = new SelectorModel { AttributeRouteModel = new AttributeRouteModel(new RouteAttribute(template)) };
                selector.ActionConstraints.Add(new HttpMethodActionConstraint(verbs));
                selector.EndpointMetadata.Add(new HttpMethodMetadata(verbs));
                action.Selectors.Add(selector);
            }

            // A delegate can't come from a request: the action gets null for it.
            foreach (var parameter in action.Parameters.Where(p => typeof(Delegate).IsAssignableFrom(p.ParameterType)).ToList()) action.Parameters.Remove(parameter);

            // The first object comes from the body of requests that have one, others from the query; simple values from route or query.
            var hasBody = routes.Any(r => r.Verbs.Any(v => v is "POST" or "PUT" or "PATCH"))
                && !action.Parameters.Any(p => p.BindingInfo?.BindingSource == BindingSource.Body);
            foreach (var parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null))
            {
                var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
                if (IsSimple(type)) continue;
                if (typeof(Microsoft.AspNetCore.Http.IFormFile).IsAssignableFrom(type) || typeof(IEnumerable<Microsoft.AspNetCore.Http.IFormFile>).IsAssignableFrom(type)
                    || type == typeof(CancellationToken)) continue;
                parameter.BindingInfo ??= new BindingInfo();
                parameter.BindingInfo.BindingSource = hasBody ? BindingSource.Body : BindingSource.Query;
                hasBody = false;
            }
        }

        private static bool IsSimple(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(DateOnly) || type == typeof(TimeOnly);

        internal static string CamelCase(string name) => string.IsNullOrEmpty(name) ? name : char.ToLowerInvariant(name[0]) + name[1..];
    }

    /// <summary>Makes controllers from the container when registered there, else from their constructor.</summary>
    internal sealed class ServiceFirstControllerActivator : IControllerActivator
    {
        public object Create(ControllerContext context)
        {
            var type = context.ActionDescriptor.ControllerTypeInfo.AsType();
            var services = context.HttpContext.RequestServices;
            return services.GetService(type) ?? ActivatorUtilities.CreateInstance(services, type);
        }

        public void Release(ControllerContext context, object controller) { }
    }
}
