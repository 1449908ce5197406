using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;

namespace Quavilor.SecondScreen.AppService
{
    /// <summary>
    /// Wraps one AppServiceConnection as a two-way call channel. Outgoing calls go out by method
    /// name through RunMethodAsync. Incoming requests are dispatched by name to the registered
    /// callback instances, with the channel itself registered first.
    /// </summary>
    public class AppCommunication
    {
        /// <summary>
        /// AppServiceConnection
        /// </summary>
        private AppServiceConnection appServiceConnection;

        /// <summary>
        /// Raised when the app service connection has been closed.
        /// </summary>
        public event EventHandler<AppServiceClosedEventArgs> ChannelClosed;

        /// <summary>
        /// Event to indicate communication between two components has failed.
        /// </summary>
        public event EventHandler<EventArgs> CommunicationFailed;

        /// <summary>
        /// AppServiceName
        /// </summary>
        public string AppServiceName { get; private set; }

        /// <summary>
        /// PackageFamilyName
        /// </summary>
        public string PackageFamilyName { get; private set; }

        /// <summary>
        /// Instances whose methods can be invoked by incoming requests
        /// </summary>
        private List<object> instances = new List<object>();

        /// <summary>
        /// AppServiceConnectionStatus
        /// </summary>
        public AppServiceConnectionStatus AppServiceStatus { get; private set; } = AppServiceConnectionStatus.Unknown;

        /// <summary>
        /// PrevConnectingTime
        /// </summary>
        public TimeSpan PreviousConnectingTime { get; private set; }

        /// <summary>
        /// Watch out using this static instance.
        /// Other threads can override the instance.
        /// </summary>
        public static AppCommunication CurrentChannel { get; private set; }

        /// <summary>
        /// Creates the App Service Channel
        /// </summary>
        /// <param name="appServiceConnection"></param>
        /// <returns></returns>
        public static AppCommunication CreateChannel(AppServiceConnection appServiceConnection)
        {
            // Each call replaces CurrentChannel. The previous channel keeps its connection and
            // handlers until StopAppService is called on it.
            CurrentChannel = new AppCommunication(appServiceConnection);
            return CurrentChannel;
        }

        /// <summary>
        /// Creates the App Service Channel
        /// </summary>
        /// <param name="appServiceName"></param>
        /// <param name="packageFamilyName"></param>
        /// <returns></returns>
        public static AppCommunication CreateChannel(string appServiceName, string packageFamilyName)
        {
            CurrentChannel = new AppCommunication(appServiceName, packageFamilyName);
            return CurrentChannel;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        private AppCommunication()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appServiceConnection"></param>
        private AppCommunication(AppServiceConnection appServiceConnection)
        {
            InitalizeAppService(appServiceConnection);
            // MessageContainer uses the first instance that has a method of the requested name.
            // Registering this first lets AppCommunication's public methods win over later
            // instances.
            AddCallbackInstance(this);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appServiceName"></param>
        /// <param name="packageFamilyName"></param>
        private AppCommunication(string appServiceName, string packageFamilyName)
        {
            // This path does not connect. ConnectAppServiceAsync must run before RunMethodAsync
            // can reach the other side.
            AppServiceName = appServiceName;
            PackageFamilyName = packageFamilyName;
            AddCallbackInstance(this);
        }

        /// <summary>
        /// Setup appServiceConnection
        /// </summary>
        /// <param name="appServiceConnection"></param>
        private void InitalizeAppService(AppServiceConnection appServiceConnection)
        {
            // A null connection leaves the channel with no handlers and status Unknown. A non-null
            // one is treated as open: status becomes Success without OpenAsync.
            if (appServiceConnection != null)
            {
                this.appServiceConnection = appServiceConnection;

                // RequestReceived and SeviceClosed are the only registrations required for AppService communication.
                this.appServiceConnection.RequestReceived += _appServiceConnection_RequestReceived;
                this.appServiceConnection.ServiceClosed += _appServiceConnection_ServiceClosed;
                this.AppServiceStatus = AppServiceConnectionStatus.Success;
            }
        }

        /// <summary>
        /// Open AppServiceConectionAsync
        /// </summary>
        /// <returns></returns>
		public async Task ConnectAppServiceAsync()
		{
			Log.Write("In");
			// Calls are throttled. A call within one second of the previous attempt returns
			// without reconnecting and without waiting for that attempt. For example, attempts at
			// 10.0 s and 10.4 s give a gap of 0.4 s, so the second one is skipped. A gap of zero
			// or less is never skipped.
			TimeSpan gapTime = TimeSpan.FromTicks(DateTime.Now.Ticks) - PreviousConnectingTime;
			if (gapTime < TimeSpan.FromSeconds(1) && gapTime > TimeSpan.Zero)
			{
				Log.Write("Skip connection");
				return;
			}
			// The time is recorded before opening, so a failed open still blocks another attempt
			// for one second.
			PreviousConnectingTime = TimeSpan.FromTicks(DateTime.Now.Ticks);

			// The old connection is disposed before it is replaced. Status reads Unknown until
			// OpenAsync completes.
			StopAppService();
			appServiceConnection = new AppServiceConnection();
			appServiceConnection.AppServiceName = this.AppServiceName;
			appServiceConnection.PackageFamilyName = this.PackageFamilyName;
			appServiceConnection.RequestReceived += this._appServiceConnection_RequestReceived;
			appServiceConnection.ServiceClosed += this._appServiceConnection_ServiceClosed;

			// IsAppServiceConnected reports true only when this returns Success.
			this.AppServiceStatus = await appServiceConnection.OpenAsync();
			Log.Write($"App Service Status : {AppServiceStatus.ToString()}");
		}

        /// <summary>
        /// Add the callback instance
        /// </summary>
        /// <param name="instance"></param>
        public void AddCallbackInstance(object instance)
        {
            // Duplicates are not filtered. Registration order decides which instance handles a
            // method name.
            instances.Add(instance);
        }

        /// <summary>
        /// Runs the named method on the other side of the connection.
        /// </summary>
        /// <param name="defaultReturnValue">
        /// Value returned when the call does not succeed.
        /// </param>
        /// <returns></returns>
        public async Task<T> RunMethodAsync<T>(object defaultReturnValue = default(object), [System.Runtime.CompilerServices.CallerMemberName] string methodName = "", params object[] parameters)
        {
			// methodName defaults to the caller's member name, so a wrapper named like the remote
			// method forwards without naming it. Transport failures never throw from here. They
			// return the default value and raise CommunicationFailed.
			Log.Write($"(+) methodName = {methodName}");
            bool isSuccess = false;

            // Convert.ChangeType needs a value convertible to T. For example, 0 as int with T =
            // double gives 0.0. A value that cannot convert throws here, outside the try.
            defaultReturnValue = defaultReturnValue == null ? default(T) : Convert.ChangeType(defaultReturnValue, typeof(T));
            T returnValue = (T)defaultReturnValue;
            MessageContainer messageContainer = new MessageContainer(methodName, parameters);
            ValueSet requestMessage = messageContainer.ToValueSet();
            try
            {
                // A null response, which means there is no connection, counts as failure. The
                // 2-second cancellation arrives as an exception caught below and also counts as
                // failure.
                AppServiceResponse response = await SendMessageAsync(requestMessage);
                if (response != null)
                {
                    if (response.Status == AppServiceResponseStatus.Success)
                    {
                        isSuccess = true;
                        // A Success status with a missing or null return value keeps the default.
                        returnValue = messageContainer.ParseResponseMessage<T>(response.Message, returnValue);
                    }
                    else
                    {
						Log.Write($"[{methodName}] AppServiceResponseStatus : {response.Status}");
                    }
                }
            }
            catch (AggregateException)
            {
                Log.Write("[" + methodName + "] AggregateException");
            }
            catch (Exception ex)
            {
				Log.Write("[" + methodName + "] Exception : " + ex.Message);
            }

            if (!isSuccess)
            {
                this.CommunicationFailed?.Invoke(this, new EventArgs());
            }

            return returnValue;
        }

        private async Task<AppServiceResponse> SendMessageAsync(ValueSet requestMessage)
        {
            AppServiceResponse response = null;

            if (appServiceConnection != null)
            {
                // Each message gets a 2000 ms timeout. The token passed to AsTask cancels the
                // underlying operation.
                using (var cts = new CancellationTokenSource(2000))
                {
                    response = await appServiceConnection.SendMessageAsync(requestMessage).AsTask(cts.Token);
                }
            }
            else
            {
                Log.Write("App Service is not running.");
            }

            return response;
        }

        /// <summary>
        /// Stop AppServiceConnection
        /// </summary>
        public void StopAppService()
        {
            Log.Write("In");
            // Status is reset even when there is no connection.
            this.AppServiceStatus = AppServiceConnectionStatus.Unknown;

            if (appServiceConnection != null)
            {
                this.appServiceConnection.Dispose();
                this.appServiceConnection = null;
            }
        }

		public bool IsAppServiceConnected()
		{
			return this.AppServiceStatus == AppServiceConnectionStatus.Success;
		}

		/// <summary>
		/// Response to a message request from the app that is launching this Headed Trigger App
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		internal async void _appServiceConnection_RequestReceived(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
		{
			// This handler is async void, so every exception must be caught here rather than
			// escaping to the caller.
			try
			{
				// Convert request message to MessageContainer.
				MessageContainer messageContainer = new MessageContainer(args.Request.Message, instances);

				// Invoke method and return.
				ValueSet returnValueSet = messageContainer.InvokeMethodReturnValueSet();
				// For void methods this response is sent before the method finishes, because
				// MessageContainer starts them on the thread pool and returns null.
				AppServiceResponseStatus responseStatus = await args.Request.SendResponseAsync(returnValueSet);
				Log.Write($"{messageContainer.MethodName} Response Status : {responseStatus.ToString()}");
			}
			catch (Exception ex)
			{
				Log.Write($"Exception : {ex.Message}");
			}
		}

		internal void _appServiceConnection_ServiceClosed(AppServiceConnection sender, AppServiceClosedEventArgs args)
		{
			try
			{
				Log.Write("Service Closed. Status = " + args.Status.ToString());
				// Only the status changes. The closed connection object stays until StopAppService
				// or the next ConnectAppServiceAsync.
				this.AppServiceStatus = AppServiceConnectionStatus.Unknown;

				// Send an update to the ChannelClosed event handler
				this.ChannelClosed?.Invoke(this, args);
			}
			catch (Exception ex)
			{
				Log.Write($"Exception : {ex.Message}");
			}
		}
	}
}
