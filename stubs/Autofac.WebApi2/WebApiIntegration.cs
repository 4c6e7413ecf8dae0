// Stands in for Autofac.WebApi2 (Autofac.Integration.WebApi) and Autofac.WebApi2.Owin: the dependency resolver, the
// controller registration and the filter provider that injects properties into filter attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Filters;
using Autofac;

namespace Autofac.Integration.WebApi
{
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        public const string RequestTag = "AutofacWebRequest";

        private readonly AutofacWebApiDependencyScope _rootScope;

        public AutofacWebApiDependencyResolver(ILifetimeScope container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
            _rootScope = new AutofacWebApiDependencyScope(container);
        }

        public ILifetimeScope Container { get; }

        public object GetService(Type serviceType) => _rootScope.GetService(serviceType);

        public IEnumerable<object> GetServices(Type serviceType) => _rootScope.GetServices(serviceType);

        /// <summary>One lifetime scope per request: what a controller resolves lives as long as its request.</summary>
        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyScope(Container.BeginLifetimeScope(RequestTag));
        }

        public void Dispose()
        {
        }
    }

    public class AutofacWebApiDependencyScope : IDependencyScope
    {
        private readonly ILifetimeScope _scope;

        public AutofacWebApiDependencyScope(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public object GetService(Type serviceType) => _scope.ResolveOptional(serviceType);

        public IEnumerable<object> GetServices(Type serviceType)
        {
            if (!_scope.IsRegistered(serviceType)) return Enumerable.Empty<object>();
            return (IEnumerable<object>)_scope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
        }

        public void Dispose() => _scope.Dispose();
    }

    public static class RegistrationExtensions
    {
        /// <summary>Registers every public, non-abstract IHttpController named *Controller in the assemblies.</summary>
        public static void RegisterApiControllers(this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t) && !t.IsAbstract
                            && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Replaces Web API's attribute filter provider by one that sets the filters' public properties from the
        /// container (e.g. a filter's IApiUserProvider).
        /// </summary>
        public static void RegisterWebApiFilterProvider(this ContainerBuilder builder, HttpConfiguration configuration)
        {
            configuration.Services.RemoveAll(typeof(IFilterProvider), p => p is ActionDescriptorFilterProvider);
            builder.Register(c => new AutofacWebApiFilterProvider(c.Resolve<ILifetimeScope>()))
                .As<IFilterProvider>()
                .SingleInstance();
        }
    }

    public class AutofacWebApiFilterProvider : IFilterProvider
    {
        private readonly ILifetimeScope _scope;
        private readonly ActionDescriptorFilterProvider _attributes = new ActionDescriptorFilterProvider();

        public AutofacWebApiFilterProvider(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public IEnumerable<FilterInfo> GetFilters(HttpConfiguration configuration, HttpActionDescriptor actionDescriptor)
        {
            List<FilterInfo> filters = _attributes.GetFilters(configuration, actionDescriptor).ToList();
            foreach (FilterInfo filter in filters)
                _scope.InjectUnsetProperties(filter.Instance);
            return filters;
        }
    }
}

namespace Owin
{
    using Autofac.Integration.WebApi;

    /// <summary>
    /// The request lifetime scope that these add under Katana is made here by AutofacWebApiDependencyResolver.BeginScope,
    /// so both only check their arguments.
    /// </summary>
    public static class AutofacAppBuilderExtensions
    {
        public static IAppBuilder UseAutofacMiddleware(this IAppBuilder app, ILifetimeScope container)
        {
            if (container == null) throw new ArgumentNullException(nameof(container));
            return app;
        }

        public static IAppBuilder UseAutofacWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            if (!(configuration.DependencyResolver is AutofacWebApiDependencyResolver))
                throw new InvalidOperationException("The Web API dependency resolver must be an AutofacWebApiDependencyResolver.");
            return app;
        }
    }
}
