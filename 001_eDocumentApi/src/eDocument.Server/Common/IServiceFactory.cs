using System;

namespace eDocument.Server.Common
{
    /// <summary>Creates services from the application's container.</summary>
    public interface IServiceFactory
    {
        IScopedServiceFactory BeginLifetimeScope();
    }

    /// <summary>Services resolved here are disposed with the scope.</summary>
    public interface IScopedServiceFactory : IDisposable
    {
        T Resolve<T>();
    }
}
