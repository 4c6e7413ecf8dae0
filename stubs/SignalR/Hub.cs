// Stands in for the SignalR 2 server (Microsoft.AspNet.SignalR) with the members the site's hub uses. There is no
// transport here: browsers get no hub connection. Calls made on clients are recorded on the client proxies.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub : IDisposable
    {
        public HubCallerContext Context { get; set; }

        public IHubCallerConnectionContext<dynamic> Clients { get; set; }

        public virtual Task OnConnected() => Task.CompletedTask;

        public virtual Task OnReconnected() => Task.CompletedTask;

        public virtual Task OnDisconnected(bool stopCalled) => Task.CompletedTask;

        public void Dispose()
        {
        }
    }

    public class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public interface IRequest
    {
        IDictionary<string, Cookie> Cookies { get; }
        NameValueCollection QueryString { get; }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new HubConnectionManager();

        private sealed class HubConnectionManager : IConnectionManager
        {
            private readonly Dictionary<Type, IHubContext> _contexts = new Dictionary<Type, IHubContext>();

            public IHubContext GetHubContext<T>() where T : Hub
            {
                lock (_contexts)
                {
                    if (!_contexts.TryGetValue(typeof(T), out IHubContext context))
                        _contexts[typeof(T)] = context = new HubContext();
                    return context;
                }
            }
        }

        private sealed class HubContext : IHubContext
        {
            public IHubConnectionContext<dynamic> Clients { get; } = new HubConnectionContext();
        }
    }

    /// <summary>A client (or group of clients): every method called on it is recorded in Invocations.</summary>
    public class ClientProxy : DynamicObject
    {
        public List<Tuple<string, object[]>> Invocations { get; } = new List<Tuple<string, object[]>>();

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            lock (Invocations) Invocations.Add(Tuple.Create(binder.Name, args));
            result = Task.CompletedTask;
            return true;
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
        public IRequest Request { get; }
        public NameValueCollection QueryString => Request.QueryString;
    }

    public interface IHubConnectionContext<out T>
    {
        T All { get; }
    }

    public interface IHubCallerConnectionContext<out T> : IHubConnectionContext<T>
    {
        T Caller { get; }
    }

    public class HubConnectionContext : IHubCallerConnectionContext<object>
    {
        public object All { get; } = new ClientProxy();
        public object Caller { get; } = new ClientProxy();
    }
}

namespace Owin
{
    public static class SignalRAppBuilderExtensions
    {
        /// <summary>Marks the branch as the SignalR endpoint; without a transport no hub is served there.</summary>
        public static IAppBuilder RunSignalR(this IAppBuilder app)
        {
            return app.Use(typeof(Microsoft.AspNet.SignalR.Hub));
        }
    }
}
