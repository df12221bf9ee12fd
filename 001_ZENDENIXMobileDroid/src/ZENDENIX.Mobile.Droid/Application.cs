/*
 * Runs at process start-up. It registers the network-error filter with BaseDataService, starts
 * ServiceRegistrar, and then Init sets up Constants, AuthContext and the analytics settings. After
 * that, UpgradeApplication registers the upgrade steps for each build and runs them against the
 * installed version code. The order matters: services must be registered before the
 * ServiceLocator.Get calls, and AuthContext must be initialized before the 514 handler reads the
 * token.
 */
using System;

using Android.App;
using Android.Runtime;

using ZENDENIX.Mobile.Shared;

using Newtonsoft.Json;
using Java.Net;
using Javax.Net.Ssl;
using Java.IO;

namespace ZENDENIX.Mobile.Droid
{
    // Sets Theme.ZENDENIX for the Application
    [Application(Theme = "@style/Theme.ZENDENIX",
                Debuggable = false,
                HardwareAccelerated = true)]
    public class Application : Android.App.Application
    {
        #region Construction

        /// <summary>
        /// Xamarin.Android needs this handle-and-ownership constructor to create the managed peer
        /// of the Java application object.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate() 
        {
            base.OnCreate();

            // sets the event that should be invoked when an exception happens
            BaseDataService.HandleException = HandleException;

            ServiceRegistrar.Startup();

            Init();
            UpgradeApplication();
        }
        #endregion

        #region Properties
        #endregion

        #region Methods

        void Init() 
        {
            Constants.Initialize(true);

            AuthContext.Initialize();

            ServiceLocator.Get<IAnalyticsService>().UpdateSettings();
        }

        void UpgradeApplication() 
        {
            var appDataUpdater = ServiceLocator.Get<IAppDataUpdateService>();
            appDataUpdater.RegisterUpdateHandler(506, () => 
            {
                ServiceLocator.Get<ICacheService>().Clear();
            });
            // If a token still has 90 minutes left, 90 > 60, so the context is cleared. A token
            // with 30 minutes left, or one already expired, is kept.
            appDataUpdater.RegisterUpdateHandler(514, () => 
            {
                // if access token is already expired, it will be updated automatically at the next call
                if (!AuthContext.IsAccessTokenExpired && 
                    AuthContext.AccessToken.Expiration.Subtract(DateTime.UtcNow).TotalMinutes > 60)
                {
                    // force-clear auth context to overwrite low expiration token for good on upgrading to this version
                    AuthContext.Clear(true);
                }
            });
            // Every handler must be registered before this call, which receives the installed
            // package's version code.
            appDataUpdater.UpdateToBuildNumber(PackageHelper.VersionCode);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Returning true marks the exception as handled. The listed network and I/O types return
        /// true, and everything else returns false so the caller deals with it. In Java each listed
        /// type derives from IOException, so the IOException test alone would also match them.
        /// </summary>
        bool HandleException(Exception exc) 
        {
            if (exc is SocketTimeoutException
                || exc is UnknownHostException
                || exc is SSLException
                || exc is SSLHandshakeException
                || exc is SSLPeerUnverifiedException
                || exc is SSLProtocolException
                || exc is IOException
                ) 
            {
                // ignore network exceptions
                return true;
            }

            return false;
        }
        #endregion
    }
}
