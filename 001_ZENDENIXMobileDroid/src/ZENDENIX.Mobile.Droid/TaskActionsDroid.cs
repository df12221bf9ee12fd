/*
 * Routes errors from app tasks. Network and cancellation errors are dropped, authentication
 * failures sign the user out and open the login screen, and everything else goes to the logging
 * service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.DataService;
using Application = Android.App.Application;

namespace ZENDENIX.Mobile.Droid
{
    public static class TaskActionsDroid
    {
        public static void ToastError(this string message)
        {
            ApplicationContext.Activity.NotificationDialogBuilder().Error(message, Android.Widget.ToastLength.Short);
        }

        public static void ProcessError(this Exception exc)
        {
            if (exc is AggregateException aggregateException)
                exc = aggregateException.Flatten().InnerException ?? exc;

            if(exc is HttpRequestException || exc is TaskCanceledException)
            {
                return;
            }

            // Provide this as an alternative to "Send Error Report?" dialog.
            if (exc is AuthenticationFailedException || (exc is ForensicsException && exc.Message.Contains("401")))
            {
                Auth.SignOut();
                ApplicationContext.Activity?.Finish();

                // unauthed response need login
                var loginIntent = new Android.Content.Intent(Application.Context, typeof(LoginActivity));
                // NewTask is required because the intent is started from the application context
                // rather than from an activity.
                loginIntent.AddFlags(Android.Content.ActivityFlags.NewTask);
                Application.Context.StartActivity(loginIntent);
                return;
            }

            ServiceLocator.Get<ILoggingService>().Log(exc);
        }

        public static Task LogExceptions(this Task task)
        {
            task
                .ContinueWith(t => {
                    ProcessError(t.Exception);
                },
                TaskContinuationOptions.OnlyOnFaulted);

            // Returns the original task, not the continuation, so awaiting it still throws the
            // fault while the error is also processed.
            return task;
        }
    }
}
