namespace eDocument.Server.Services
{
    /// <summary>Does the work of one kind of request.</summary>
    public interface IRequestHandler<TRequest, TResponse>
    {
        TResponse Handle(TRequest request);
    }

    public static class GenericServiceExtensions
    {
        /// <summary>Runs the request through its handler, made in a scope of the designer's service factory.</summary>
        public static TResponse GenericService<TRequest, TResponse, THandler>(this TRequest request)
            where THandler : IRequestHandler<TRequest, TResponse>
        {
            using (var services = DesignerService.ServiceFactory.BeginLifetimeScope())
                return services.Resolve<THandler>().Handle(request);
        }
    }
}
