// Stands in for Autofac.Extras.Quartz: a module that provides the Quartz scheduler with a job factory resolving jobs
// from the container, and a module that registers the job types of given assemblies.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;

namespace Autofac.Extras.Quartz
{
    public class QuartzAutofacFactoryModule : Module
    {
        public const string LifetimeScopeName = "quartz.job";

        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new AutofacJobFactory(c.Resolve<ILifetimeScope>()))
                .AsSelf()
                .As<IJobFactory>()
                .SingleInstance();

            builder.Register<ISchedulerFactory>(c => new StdSchedulerFactory())
                .SingleInstance();

            builder.Register(c =>
                {
                    IScheduler scheduler = c.Resolve<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult();
                    scheduler.JobFactory = c.Resolve<IJobFactory>();
                    return scheduler;
                })
                .As<IScheduler>()
                .SingleInstance();
        }
    }

    public class QuartzAutofacJobsModule : Module
    {
        private readonly Assembly[] _assemblies;

        public QuartzAutofacJobsModule(params Assembly[] assemblies)
        {
            _assemblies = assemblies ?? throw new ArgumentNullException(nameof(assemblies));
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterTypes(_assemblies.SelectMany(LoadableTypes).Where(IsJob).ToArray())
                .AsSelf()
                .InstancePerLifetimeScope();
        }

        // Types that cannot be loaded here (under Mono, those with fields of WPF types) are left out.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsJob(Type type)
        {
            try
            {
                return typeof(IJob).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }

    /// <summary>Each job run gets its own lifetime scope, ended when Quartz returns the job.</summary>
    public class AutofacJobFactory : IJobFactory
    {
        private readonly ILifetimeScope _scope;
        private readonly ConcurrentDictionary<object, ILifetimeScope> _runningJobs = new ConcurrentDictionary<object, ILifetimeScope>();

        public AutofacJobFactory(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            ILifetimeScope jobScope = _scope.BeginLifetimeScope(QuartzAutofacFactoryModule.LifetimeScopeName);
            try
            {
                var job = (IJob)jobScope.Resolve(bundle.JobDetail.JobType);
                _runningJobs[job] = jobScope;
                return job;
            }
            catch (Exception e)
            {
                jobScope.Dispose();
                throw new SchedulerConfigException("Failed to create job " + bundle.JobDetail.Key + ".", e);
            }
        }

        public void ReturnJob(IJob job)
        {
            if (job != null && _runningJobs.TryRemove(job, out ILifetimeScope jobScope))
                jobScope.Dispose();
        }
    }
}
