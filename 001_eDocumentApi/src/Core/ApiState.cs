using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using Autofac;
using eDocument.Api.Common;
using eDocument.Api.Node.MessageHandlers;
using eDocument.Core;
using eDocument.Model;
using eDocument.Server.Common;

namespace eDocument.Api.Core
{
    /// <summary>
    /// What the API runs with: its settings, database, file system and clock, and the container built from them.
    /// Registrations are kept, so every BuildContainer makes a new container from all of them; RootScope and the
    /// service factory follow the latest one.
    /// </summary>
    public class ApiState
    {
        private readonly List<Action<ContainerBuilder>> _registrations = new List<Action<ContainerBuilder>>();

        public ApiState(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem, IClock clock, Assembly[] assemblies, bool isUnitTest)
        {
            DbFactory = dbFactory ?? throw new ArgumentNullException(nameof(dbFactory));
            ConfigurationSettings = configurationSettings ?? throw new ArgumentNullException(nameof(configurationSettings));
            FileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            Clock = clock ?? throw new ArgumentNullException(nameof(clock));
            Assemblies = assemblies ?? new Assembly[0];
            IsUnitTest = isUnitTest;
            ServiceFactory = new ScopedServiceFactorySource(() => RootScope);
        }

        public IDbFactory DbFactory { get; }
        public IConfigurationSettings ConfigurationSettings { get; }
        public IFileSystem FileSystem { get; }
        public IClock Clock { get; }
        public Assembly[] Assemblies { get; }
        public bool IsUnitTest { get; }
        public IServiceFactory ServiceFactory { get; }

        /// <summary>The container of the latest BuildContainer, null before the first.</summary>
        public ILifetimeScope RootScope { get; private set; }

        public void Register(Action<ContainerBuilder> registration)
        {
            _registrations.Add(registration ?? throw new ArgumentNullException(nameof(registration)));
        }

        public ILifetimeScope BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(DbFactory).As<IDbFactory>();
            builder.RegisterInstance(ConfigurationSettings).As<IConfigurationSettings>();
            builder.RegisterInstance(FileSystem).As<IFileSystem>();
            builder.RegisterInstance(Clock).As<IClock>();
            builder.RegisterInstance(ServiceFactory).As<IServiceFactory>();
            builder.RegisterInstance(new AssemblyResolver(Assemblies)).As<IAssembliesProvider>();
            builder.RegisterTypes(Assemblies.SelectMany(Reflector.LoadableTypes).Where(IsApiService).ToArray())
                .AsSelf()
                .AsImplementedInterfaces();
            foreach (Action<ContainerBuilder> registration in _registrations)
                registration(builder);

            RootScope = builder.Build();
            return RootScope;
        }

        /// <summary>
        /// Whether the type is a service to register. A type that cannot be loaded here (a field of a type of an
        /// assembly Mono does not have, such as WPF's in the PDF library) is none.
        /// </summary>
        private static bool IsApiService(Type type)
        {
            try
            {
                return typeof(IApiService).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>Creates the working folders the settings name.</summary>
        public void CreateDirectories()
        {
            var folders = new[]
            {
                ConfigurationSettings.BaseFolder,
                ConfigurationSettings.AttachmentRepositoryFolder,
                ConfigurationSettings.CoreModelFolder,
                ConfigurationSettings.PaymentModelFolder,
                ConfigurationSettings.PdfTemplateFolder,
                ConfigurationSettings.ResourceFolder,
                ConfigurationSettings.TemplateVersionFolder,
                string.IsNullOrEmpty(ConfigurationSettings.CoreModelKeyPath) ? null : FileSystem.Path.GetDirectoryName(ConfigurationSettings.CoreModelKeyPath)
            };
            foreach (string folder in folders.Where(f => !string.IsNullOrWhiteSpace(f)))
                FileSystem.Directory.CreateDirectory(folder);
        }

        private sealed class ScopedServiceFactorySource : IServiceFactory
        {
            private readonly Func<ILifetimeScope> _rootScope;

            public ScopedServiceFactorySource(Func<ILifetimeScope> rootScope)
            {
                _rootScope = rootScope;
            }

            public IScopedServiceFactory BeginLifetimeScope()
            {
                ILifetimeScope root = _rootScope() ?? throw new InvalidOperationException("The container is not built yet.");
                return new ScopedServiceFactory(root.BeginLifetimeScope());
            }
        }

        private sealed class ScopedServiceFactory : IScopedServiceFactory
        {
            private readonly ILifetimeScope _scope;

            public ScopedServiceFactory(ILifetimeScope scope)
            {
                _scope = scope;
            }

            public T Resolve<T>() => _scope.Resolve<T>();

            public void Dispose() => _scope.Dispose();
        }
    }
}
