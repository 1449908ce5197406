// Stand-in for the Windows app-service broker (Windows.ApplicationModel.AppService), working inside
// one process: OpenAsync pairs a connection with a provider end for the same AppServiceName and
// PackageFamilyName and hands that end to the app that hosts the service (see AppServiceHost); a
// message sent on one end raises RequestReceived on the other, whose SendResponseAsync completes the
// sender's SendMessageAsync; disposing one end raises ServiceClosed on the other.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    public enum AppServiceConnectionStatus
    {
        Success,
        AppServiceUnavailable,
        Unknown
    }

    public enum AppServiceResponseStatus
    {
        Success,
        Failure
    }

    public enum AppServiceClosedStatus
    {
        Completed
    }

    /// <summary>
    /// Not a Windows type. Stands in for the provider app's declaration of an app service in its
    /// package manifest together with the background task activation by which Windows hands that app
    /// its end of each new connection (AppServiceTriggerDetails.AppServiceConnection).
    /// </summary>
    public static class AppServiceHost
    {
        private static readonly Dictionary<(string, string), Action<AppServiceConnection>> hosts = new Dictionary<(string, string), Action<AppServiceConnection>>();

        /// <summary>
        /// Registers the app hosting the service: connected receives the provider end of each connection opened to it.
        /// </summary>
        public static void Register(string appServiceName, string packageFamilyName, Action<AppServiceConnection> connected)
        {
            lock (hosts)
            {
                hosts[(appServiceName, packageFamilyName)] = connected;
            }
        }

        public static void Unregister(string appServiceName, string packageFamilyName)
        {
            lock (hosts)
            {
                hosts.Remove((appServiceName, packageFamilyName));
            }
        }

        internal static Action<AppServiceConnection> Find(string appServiceName, string packageFamilyName)
        {
            lock (hosts)
            {
                hosts.TryGetValue((appServiceName, packageFamilyName), out Action<AppServiceConnection> connected);
                return connected;
            }
        }
    }

    public sealed class AppServiceConnection : IDisposable
    {
        /// <summary>
        /// The other end of the connection; null until opened and after either end is disposed.
        /// </summary>
        private AppServiceConnection other;

        public string AppServiceName { get; set; }

        public string PackageFamilyName { get; set; }

        public event TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> RequestReceived;

        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed;

        /// <summary>
        /// Pairs this end with a new provider end and hands that to the app hosting the service.
        /// </summary>
        public Task<AppServiceConnectionStatus> OpenAsync()
        {
            Action<AppServiceConnection> connected = AppServiceHost.Find(AppServiceName, PackageFamilyName);
            if (connected == null)
            {
                return Task.FromResult(AppServiceConnectionStatus.AppServiceUnavailable);
            }

            AppServiceConnection provider = new AppServiceConnection { AppServiceName = AppServiceName, PackageFamilyName = PackageFamilyName, other = this };
            other = provider;
            connected(provider);
            return Task.FromResult(AppServiceConnectionStatus.Success);
        }

        /// <summary>
        /// Raises RequestReceived on the other end, on a pool thread; the request fails when its
        /// handler returns without having responded, or when no end or handler is there.
        /// </summary>
        public Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            AppServiceConnection receiver = other;
            TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> handler = receiver?.RequestReceived;
            if (handler == null)
            {
                return Task.FromResult(new AppServiceResponse(AppServiceResponseStatus.Failure, null));
            }

            AppServiceRequest request = new AppServiceRequest(message);
            Task.Run(() =>
            {
                try
                {
                    handler(receiver, new AppServiceRequestReceivedEventArgs(request));
                }
                finally
                {
                    request.Response.TrySetResult(new AppServiceResponse(AppServiceResponseStatus.Failure, null));
                }
            });
            return request.Response.Task;
        }

        /// <summary>
        /// Closes the connection: raises ServiceClosed on the other end.
        /// </summary>
        public void Dispose()
        {
            AppServiceConnection receiver = Interlocked.Exchange(ref other, null);
            if (receiver != null && Interlocked.CompareExchange(ref receiver.other, null, this) == this)
            {
                receiver.ServiceClosed?.Invoke(receiver, new AppServiceClosedEventArgs(AppServiceClosedStatus.Completed));
            }
        }
    }

    public sealed class AppServiceRequestReceivedEventArgs
    {
        internal AppServiceRequestReceivedEventArgs(AppServiceRequest request)
        {
            Request = request;
        }

        public AppServiceRequest Request { get; }
    }

    public sealed class AppServiceRequest
    {
        internal readonly TaskCompletionSource<AppServiceResponse> Response = new TaskCompletionSource<AppServiceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal AppServiceRequest(ValueSet message)
        {
            Message = message;
        }

        public ValueSet Message { get; }

        /// <summary>
        /// Answers the sender; only the first response of a request is delivered.
        /// </summary>
        public Task<AppServiceResponseStatus> SendResponseAsync(ValueSet message)
        {
            bool sent = Response.TrySetResult(new AppServiceResponse(AppServiceResponseStatus.Success, message));
            return Task.FromResult(sent ? AppServiceResponseStatus.Success : AppServiceResponseStatus.Failure);
        }
    }

    public sealed class AppServiceResponse
    {
        internal AppServiceResponse(AppServiceResponseStatus status, ValueSet message)
        {
            Status = status;
            Message = message;
        }

        public AppServiceResponseStatus Status { get; }

        public ValueSet Message { get; }
    }

    public sealed class AppServiceClosedEventArgs
    {
        internal AppServiceClosedEventArgs(AppServiceClosedStatus status)
        {
            Status = status;
        }

        public AppServiceClosedStatus Status { get; }
    }
}
