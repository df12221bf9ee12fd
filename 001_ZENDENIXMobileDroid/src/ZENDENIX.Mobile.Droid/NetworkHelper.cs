/*
 * Decides whether the device is online in two stages. First it checks connectivity through
 * ConnectivityManager, retrying a few times when that check fails. Then it can run an optional
 * reachability probe by ping and DNS lookup. Airplane mode and battery saver state feed the probe
 * and the no-network dialog, which is shown on the current activity.
 */
using Android.App;
using Android.Net;
using Android.OS;
using Android.Provider;
using ZENDENIX.Mobile.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;
using Java.Lang;
using Java.Net;

namespace ZENDENIX.Mobile.Droid
{
    public static class NetworkHelper
    {
        public async static Task<bool> IsOnlineAsync(bool includePing)
        {
            bool connected = false;
            // When offline, the callback rechecks at the two-second interval passed to Repeat. It
            // cancels the shared token as soon as a network appears or on its third check.
            if (!IsConnectedToNetwork)
            {
                var count = 0;
                var cts = new CancellationTokenSource();
                await TaskActions.Repeat(Task.Factory, 2.Seconds(), () => {
                    count++;
                    if(IsConnectedToNetwork)
                    {
                        // connected is captured by the closure and read after the await.
                        connected = true;
                        cts.Cancel();
                        return;
                    } else
                    {
                        if (count >= 3)
                        {
                            cts.Cancel();
                            return;
                        }
                    }
                }, 
                cts.Token);
            }
            else
            {
                connected = true;
            }
            if (!connected) return false;

            // Without includePing, a network connection alone is enough.
            return !includePing || IsInternetReachable;
        }

        private static bool IsConnectedToNetwork
        {
            get
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                // A connection that is still being set up already counts as connected.
                if ((activeConnection != null) && activeConnection.IsConnectedOrConnecting)
                {
                    return true;
                }
                return false;
            }
        }

        private static bool IsInternetReachable
        {
            get
            {
                // In battery saver mode no probe runs, and the internet is assumed reachable.
                if (IsBatterySaverModeEnabled)
                {
                    return true;
                }
                var connected = false;

                try
                {
                    // Runs one ping and blocks until the process exits; exit code 0 means a reply
                    // came back. Any failure to run it is logged through ProcessError, and the
                    // code falls through to the DNS check.
                    connected = Runtime.GetRuntime().Exec("/system/bin/ping -c 1 8.8.8.8").WaitFor() == 0;
                }
                catch (System.Exception e)
                {
                    TaskActionsDroid.ProcessError(e);
                }

                if (!connected)
                {
                    try
                    {
                        // GetByName throws UnknownHostException when the name does not resolve,
                        // which maps to false; other exceptions are not caught here.
                        connected = !InetAddress.GetByName("google.com").Equals("");
                    }
                    catch (UnknownHostException)
                    {
                        connected = false;
                    }
                }

                return connected;
            }
        }

        public static bool IsAirplaneModeEnabled
        {
            get
            {
                // Reads the global setting, which defaults to 0 (off) when unset.
                var airplaneMode = Settings.Global.GetInt(Application.Context.ContentResolver,
                    Settings.Global.AirplaneModeOn, 0);
                return airplaneMode != 0;
            }
        }

        public static bool IsBatterySaverModeEnabled
        {
            get
            {
                var activity = ApplicationContext.Activity;

                if (activity == null)
                    return false;

                var powerManager = (PowerManager)activity.GetSystemService(Android.Content.Context.PowerService);
                // IsPowerSaveMode exists from API 21, and the && keeps it from being read on older
                // versions. Without an activity the result is false.
                return (int)DeviceHelper.OSFlavor >= 21 && powerManager.IsPowerSaveMode;
            }
        }

        public static void ShowNoNetworkDialog(System.Action positiveAction = null, System.Action negativeAction = null)
        {
            var activity = ApplicationContext.Activity;
            // Does nothing without a current activity. The message depends on airplane mode, and
            // the negative button is hidden when no negativeAction is given. The wrappers let null
            // actions be invoked without error.
            if (activity != null)
                activity.CustomDialogBuilder().Show(new NotificationArgs
                {
                    BackgroundResourceId = Resource.Drawable.RedSplashScreen,
                    Message = IsAirplaneModeEnabled
                        ? "Please turn off Airplane Mode or use Wi-Fi to access ZENDENIX"
                        : "Please check that you are connected to a network and try again",
                    ImageResourceId = Resource.Drawable.wifi_enable,
                    PositiveAction = () =>
                    {
                        positiveAction?.Invoke();
                    },
                    PositiveButtonStyle = NotificationArgs.ButtonStyle.WhiteWithRedText,
                    NegativeButtonText = "I'm already connected",
                    NegativeAction = () =>
                    {
                        negativeAction?.Invoke();
                    },
                    HideNegativeButton = negativeAction == null
                });
        }

    }
}
