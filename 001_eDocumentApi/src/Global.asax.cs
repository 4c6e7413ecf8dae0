/*
 * Starts the Web API when the process starts. It first copies the shared configuration and
 * factories into static holders used across the app, then queues Autofac registrations on the
 * ApiState, and finally builds the container and sets it as the Web API dependency resolver. When
 * not mocking, it also builds the container once early so it can resolve the Quartz scheduler,
 * schedule the jobs and start it. In that mode it then runs static constructors of types marked
 * with InitializeOnStartupAttribute and seeds template names, the category resource category and
 * category resources into the database. Registrations only take effect if they are queued before a
 * BuildContainer call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dependencies;
using Autofac;
using Autofac.Integration.WebApi;
using Autofac.Extras.Quartz;
using Common.Logging;
using eDocument.Api.Jobs;
using eDocument.Api.Jobs.CoreModelCleanup;
using eDocument.Api.Loggers;
using eDocument.Api.Common;
using eDocument.Api.Common.Handlers;
using eDocument.Api.Controllers;
using eDocument.Api.Core;
using eDocument.Api.Core.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Integration.DifiSignering;
using eDocument.Api.Core.WebServices;
using eDocument.Api.Filters;
using eDocument.Core;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Model.Migrations;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.BLL.AbstractionLayer.Maintenance;
using eDocument.Server.BLL.Processing;
using eDocument.Server.Common;
using eDocument.Server.Hubs;
using eDocument.Server.Services;
using Quartz;
using eDocument.Core.Web.Filters;
using eDocument.Api.Core.Handlers.Processing;

namespace eDocument.Api;

public class WebApiApplication
{
	private static readonly ILog Log = LogManager.GetLogger(typeof(WebApiApplication).FullName);

	/// <summary>
	/// With mocking set to true, every Quartz registration, the scheduling of jobs and the database
	/// seeding are skipped, and the container is built only once. If assemblies is null or empty,
	/// the Quartz jobs module is not registered. The scope returned is the one attached to
	/// webApiConfig.
	/// </summary>
	public static ILifetimeScope Application_Start(HttpConfiguration webApiConfig, ApiState apiState, bool mocking, IEnumerable<Assembly> assemblies)
	{
		// This is set first so that every static consumer wired up below sees the same settings.
		ServerConfigurationSettings.Instance = apiState.ConfigurationSettings;

		// If opening the context fails, the error is logged as fatal and startup continues;
		// DatabaseConnectionString then keeps whatever value it already had.
		try
		{
			using (EdocContext edocContext = apiState.DbFactory.CreateDbContext())
			{
				apiState.ConfigurationSettings.DatabaseConnectionString = edocContext.Database.Connection.ConnectionString;
			}
		}
		catch (Exception ex)
		{
			Log.Fatal(ex);
		}
		LogInController.SspMinIdFeideSetup();
		LogInController.OidcIdPortenSetup();
		// The initializer applies pending EdocContext migrations when the context first
		// initializes its database.
		Database.SetInitializer(new MigrateDatabaseToLatestVersion<EdocContext, eDocument.Model.Migrations.Configuration>());

		LogStartup(apiState.ConfigurationSettings);

		RegisterWebApiSpecificService(apiState);

		AdministratorService.SetServiceFactory(apiState.ServiceFactory);

		DesignerService.ServiceFactory = apiState.ServiceFactory;
		ServerService.ServiceFactory = apiState.ServiceFactory;
		ServiceUtil.SetServiceFactory(apiState.ServiceFactory);

		LogInController.ServiceFactory = apiState.ServiceFactory;
		LogInController.DbFactory = apiState.DbFactory;

		AppAuthenticateAttribute.SetDbFactory(apiState.DbFactory);
		VapourHub.SetDbFactory(apiState.DbFactory);

		AppAuthenticateAttribute.ConfigurationSettings = apiState.ConfigurationSettings;

		OptionsModule.ConfigurationSettings = apiState.ConfigurationSettings;

		CacheControlAttribute.ConfigurationSettings = apiState.ConfigurationSettings;

		if (mocking == false)
		{
			apiState.Register(delegate (ContainerBuilder builder)
			{
				builder.RegisterModule(new QuartzAutofacFactoryModule());
			});
			// The jobs module scans only these assemblies for job types.
			if (assemblies != null && assemblies.Any())
			{
				apiState.Register(delegate (ContainerBuilder builder)
				{
					builder.RegisterModule(new QuartzAutofacJobsModule(assemblies.ToArray()));
				});
			}
			apiState.Register(delegate (ContainerBuilder builder)
			{
				// This job type is registered on its own, so it can be resolved whatever the
				// assemblies contain.
				builder.RegisterType<AbortedProcessRestartScheduler.AbortedProcessRestartCheckerJob>().AsSelf().AsImplementedInterfaces();
			});
		}
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterWebApiFilterProvider(webApiConfig);
		});
		if (mocking == false)
		{
			// This first build exists so that RootScope can supply the IScheduler before any job
			// is scheduled.
			apiState.BuildContainer();

			IScheduler scheduler = apiState.RootScope.Resolve<IScheduler>();

			Log.Debug("Registering jobs.");
			RegisterJobs(apiState.ServiceFactory, scheduler);
			// The scheduler is started only after every job has been scheduled.
			scheduler.Start();
			Log.Debug("Scheduler started.");

			InitializeOnStartupAttribute(assemblies);

			DynamicProcessCreator.Setup(apiState.ServiceFactory, apiState.DbFactory);

			ReadTemplateNames(apiState.DbFactory);
			EnsureResourceCategory(apiState.DbFactory);
			ReadCategoryNames(apiState.DbFactory);
		}

		// In mocking mode this is the only build. Its scope becomes the resolver for controllers
		// and filters.
		ILifetimeScope resultScope = apiState.BuildContainer();

		webApiConfig.DependencyResolver = new AutofacWebApiDependencyResolver(resultScope);

		return resultScope;
	}

	/// <summary>
	/// Each registration except the last uses IfNotRegistered, so a service registered earlier on
	/// the same builder wins and this default is skipped. The SignPoller customer repository has no
	/// such guard and is always added.
	/// </summary>
	private static void RegisterWebApiSpecificService(ApiState apiState)
	{
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<LicenseInfoProvider>().As<ILicenseInfoProvider>().IfNotRegistered(typeof(ILicenseInfoProvider));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<WebApiUserProvider>().As<IApiUserProvider>().IfNotRegistered(typeof(IApiUserProvider));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<VapourHub>().As<IVapourHub>().IfNotRegistered(typeof(IVapourHub));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			// SingleInstance makes the container share one key store across all resolutions.
			builder.RegisterType<CoreModelKeyStore>().As<ICoreModelKeyStore>().IfNotRegistered(typeof(ICoreModelKeyStore))
				.SingleInstance();
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<WebApiEnvironment>().As<IEnvironment>().IfNotRegistered(typeof(IEnvironment));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<ApiFilter>().PropertiesAutowired().IfNotRegistered(typeof(ApiFilter));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<TokenAuthenticationFilter>().PropertiesAutowired().IfNotRegistered(typeof(TokenAuthenticationFilter));
		});
		apiState.Register(delegate (ContainerBuilder builder)
		{
			builder.RegisterType<DbDifiSignCustomerRepository>().As<SignPoller.ICustomerRepository>();
		});
	}

	/// <summary>
	/// DefaultXmlVersion replaces XMLDocument.Version only when it is non-empty; otherwise the
	/// existing version stays.
	/// </summary>
	private static void LogStartup(IConfigurationSettings configurationSettings)
	{
		StartupLogger.Init();
		StartupLogger.VerifyConfigurationSettings(configurationSettings);
		StartupLogger.LogConfigurationProperties();
		StartupLogger.LogSuccessfullStart();

		if (!string.IsNullOrEmpty(configurationSettings.DefaultXmlVersion))
			XMLDocument.Version = configurationSettings.DefaultXmlVersion;
	}

	/// <summary>
	/// Every resolution happens in one lifetime scope, which is disposed when the method returns.
	/// Each scheduler registers its own trigger, and PortalSignScheduler is called statically
	/// without resolution.
	/// </summary>
	private static void RegisterJobs(IServiceFactory serviceFactory, IScheduler scheduler)
	{
		using IScopedServiceFactory lifetimeScope = serviceFactory.BeginLifetimeScope();

		lifetimeScope.Resolve<SynchronizeTemplateRepository>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<WorkflowTimeoutScheduler>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<AbortedProcessRestartScheduler>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<ReminderScheduler>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<CaseMessageFetcherScheduler>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<ZipCodeUpdateScheduler>().ScheduleJob(scheduler);
		lifetimeScope.Resolve<PaymentModelScheduler>().ScheduleJob(scheduler);
        lifetimeScope.Resolve<JobCreator>().ScheduleJob(scheduler);
        PortalSignScheduler.ScheduleJob(scheduler);

        // Each job type is resolved here and the result discarded. A job type that cannot be
        // resolved throws at startup instead of when its trigger first fires.
        lifetimeScope.Resolve<SynchronizeTemplateRepositoryJob>();
		lifetimeScope.Resolve<WorkflowTimeoutScheduler.WorkflowTimeoutCheckerJob>();
		lifetimeScope.Resolve<AbortedProcessRestartScheduler.AbortedProcessRestartCheckerJob>();
		lifetimeScope.Resolve<ReminderScheduler.ReminderCheckerJob>();
		lifetimeScope.Resolve<CaseMessageFetcherScheduler.CaseMessageFetcherJob>();
		lifetimeScope.Resolve<ZipCodeUpdateScheduler.ZipCodeUpdaterJob>();
		lifetimeScope.Resolve<PaymentModelScheduler.PaymentModelUpdaterJob>();
        lifetimeScope.Resolve<DeleteInstancesJob>();
        lifetimeScope.Resolve<SignPoller>();
	}

	/// <summary>
	/// Inserts the fixed category row only if no row with ResourceCategory.CategoryId exists, so
	/// repeated starts add nothing. It runs before ReadCategoryNames, whose resource keys point at
	/// this id.
	/// </summary>
	private static void EnsureResourceCategory(IDbFactory dbFactory)
	{
		using EdocContext edocContext = dbFactory.CreateDbContext();

        ResourceCategory category = edocContext.ResourceCategory.SingleOrDefault((ResourceCategory c) => c.Id == ResourceCategory.CategoryId); 
		if (category != null) return;

		category = new ResourceCategory
		{
			Caption = "Kategorier",
			Name = "CATEGORY",
			Id = ResourceCategory.CategoryId
		};

        edocContext.ResourceCategory.Add(category);
        edocContext.SaveChanges();
	}

	/// <summary>
	/// Copies the localized template names from the TemplateNames resource into the TemplateNames
	/// table. A name is added only when a template with that FormId exists and has no name yet for
	/// that culture, so existing names are never overwritten. Any exception is logged and not
	/// rethrown.
	/// </summary>
	private static void ReadTemplateNames(IDbFactory dbFactory)
	{
		try
		{
			ResourceManager resourceManager = new ResourceManager("TemplateNames");
			if (resourceManager.Resources is null) return;

			foreach (KeyValuePair<System.Globalization.CultureInfo, System.Resources.ResourceSet> resource in resourceManager.Resources!)
			{
				string culture = ResourceHandler.NormalizeCulture(resource.Key.ToString());
				// A culture that normalizes to blank is stored as NB-NO.
				if (string.IsNullOrWhiteSpace(culture)) culture = "NB-NO";
				System.Collections.IDictionaryEnumerator enumerator = resource.Value.GetEnumerator();
				using EdocContext edocContext = dbFactory.CreateDbContext();
				while (enumerator.MoveNext())
				{
					string formId = (string)enumerator.Key;
					string value = (string)enumerator.Value;
					// SingleOrDefault throws if two templates share a FormId. The catch then stops
					// the remaining cultures, while cultures saved earlier stay persisted.
					Template template = edocContext.Templates.AsNoTracking().SingleOrDefault((Template t) => t.FormId == formId);
					if (template is null) continue;

					TemplateNames templateName = edocContext.TemplateNames.SingleOrDefault((TemplateNames n) => n.TemplateId == template.Id && n.CultureCode == culture);
					if (templateName is not null) continue;

					templateName = new TemplateNames
					{
						Id = Guid.NewGuid(),
						CultureCode = culture,
						Name = value,
						TemplateId = template.Id
					};
					edocContext.TemplateNames.Add(templateName);
				}

				// Changes are saved once per culture, each culture in its own context.
				edocContext.SaveChanges();
			}
		}
		catch (Exception ex)
		{
			Log.Error("Failed to read templateNames from resource file to db:" + ex.Message, ex);
		}
	}

	/// <summary>
	/// Gives every customer's categories a ResourceKey in the category resource category, keyed by
	/// the category code, and adds values only for keys it creates now. System source customers get
	/// one value per culture taken from the CategoryNames resource. Other customers get only the nb
	/// caption. Everything is saved in a single SaveChanges, so any exception, including a missing
	/// nb culture, is logged and nothing is stored.
	/// </summary>
	private static void ReadCategoryNames(IDbFactory dbFactory)
	{
		try
		{
			ResourceManager resourceManager = new ResourceManager("CategoryNames");
			using EdocContext edocContext = dbFactory.CreateDbContext();
			ResourceCulture norskBokmål = edocContext.ResourceCulture.SingleOrDefault((ResourceCulture c) => c.Value == "nb");
			if (norskBokmål is null) throw new Exception("ResourceCulture for nb må finnes i basen.");

			Customer[] customers = edocContext.Customers.AsNoTracking().ToArray();
			foreach (Customer customer in customers)
			{
				Category[] categories = edocContext.Category.AsNoTracking().Where((Category cat) => cat.CustomerId == customer.Id).ToArray();
				foreach (Category category in categories)
				{
					Log.Debug("Found cat " + category.Name);
					ResourceKey resourceKey = edocContext.ResourceKey.SingleOrDefault((ResourceKey k) => k.CustomerId == customer.Id && k.ResourceCategoryId == ResourceCategory.CategoryId && k.Key == category.Code);
					if (resourceKey is not null) continue;

					resourceKey = new ResourceKey
					{
						CustomerId = customer.Id,
						Key = category.Code,
						ResourceCategoryId = ResourceCategory.CategoryId,
						Description = string.Empty,
						Id = Guid.NewGuid()
					};
					edocContext.ResourceKey.Add(resourceKey);

					if (customer.IsSystemSourceCustomer)
					{
						// Enumerating ResourceCulture queries the database for each new key. A
						// culture value that CultureInfo does not recognize throws, which aborts
						// the whole run.
						foreach (ResourceCulture culture in edocContext.ResourceCulture)
						{
							string property = resourceManager.Get(category.Code, new System.Globalization.CultureInfo(ResourceHandler.NormalizeCulture(culture.Value)));
							// Example: with no resource entry, culture nb falls back to the
							// category caption, while culture en with no entry is skipped and gets
							// no value.
							if (string.IsNullOrWhiteSpace(property) && culture.Value == norskBokmål.Value)
								property = category.Caption;


							if (string.IsNullOrWhiteSpace(property)) continue;

							ResourceValue resourceValue = new ResourceValue
							{
								Id = Guid.NewGuid(),
								CustomerId = customer.Id,
								Value = property,
								IsBaseValue = true,
								ResourceCultureId = culture.Id,
								ResourceKeyId = resourceKey.Id
							};
							edocContext.ResourceValue.Add(resourceValue);
						}
					}
					else
					{
						ResourceValue resourceValue = new ResourceValue
						{
							Id = Guid.NewGuid(),
							CustomerId = customer.Id,
							Value = category.Caption,
							IsBaseValue = true,
							ResourceCultureId = norskBokmål.Id,
							ResourceKeyId = resourceKey.Id
						};
						edocContext.ResourceValue.Add(resourceValue);
					}
				}
			}

			edocContext.SaveChanges();
		}
		catch (Exception ex)
		{
			Log.Error("Failed to read categoryNames from resource file to db:" + ex.Message, ex);
		}
	}

	/// <summary>
	/// Runs the static constructor of every type carrying InitializeOnStartupAttribute in the given
	/// assemblies and logs how long each one took. An exception escaping the search is logged, and
	/// startup continues.
	/// </summary>
	private static void InitializeOnStartupAttribute(IEnumerable<Assembly> assemblies)
	{
		try
		{
			Reflector.SearchForTypeWithAttribute<InitializeOnStartupAttribute>(delegate (Type type, InitializeOnStartupAttribute attribute)
			{
				Log.Debug("Found " + attribute.GetType().Name + " on " + type.Name);
				// Without BindingFlags.Instance, only the static constructor can be returned. Null
				// means the type declares none.
				ConstructorInfo constructorInfo = type.GetConstructors(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault();
				if (constructorInfo == null)
				{
					Log.Info("Found " + attribute.GetType().Name + " on " + type.Name + ", but it did not have a static constructor to invoke.");
				}
				else
				{
					DateTime now = DateTime.Now;
					// RunClassConstructor does nothing if the type initializer has already run, so
					// the time logged can be near zero.
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					TimeSpan timeSpan = DateTime.Now - now;
					Log.Info($"Invoked static constructor on {type.Name}, seconds elapsed: {timeSpan.TotalSeconds}.");
				}
			}, assemblies);
		}
		catch (Exception ex)
		{
			Log.Error(ex.Message, ex);
		}
	}
}
