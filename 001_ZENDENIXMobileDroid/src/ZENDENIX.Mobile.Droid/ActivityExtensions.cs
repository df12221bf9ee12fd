/*
 * Extension methods on Android activities that start intents without throwing when no handler
 * exists, move work onto the UI thread and expose it as tasks, and show a loading dialog while a
 * task runs. They also create dialog builders, manage focus, permissions and the soft keyboard,
 * and pass lifecycle events on to listeners. Most helpers do nothing when the activity is null,
 * because RunOnUi drops the action in that case. The UI-thread helpers connect to async code
 * through a TaskCompletionSource, which the posted action completes with a result or an exception.
 * Each lifecycle method reports first to the global listener from ServiceLocator and then to every
 * listener in the activity's own list.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class ActivityExtensions
	{

		/// <summary>
		/// Returns false only when Android finds no activity to handle the intent; with a null
		/// activity nothing starts, yet true is returned.
		/// </summary>
		public static bool TryLaunchIntent(this Activity activity, Intent intent)
		{
			try
			{
				activity?.StartActivity(intent);
				return true;
			}
			catch (ActivityNotFoundException)
			{
				return false;
			}
		}


		/// <summary>
		/// Same as TryLaunchIntent, but the launched activity's result comes back to this activity
		/// under requestCode.
		/// </summary>
		public static bool TryLaunchIntentForResult(this Activity activity, Intent intent, int requestCode)
		{
			try
			{
				activity?.StartActivityForResult(intent, requestCode);
				return true;
			}
			catch (ActivityNotFoundException)
			{
				return false;
			}
		}


		/// <summary>
		/// Runs resultFunction on the UI thread and returns a task that finishes with its value; an
		/// exception is passed to ProcessError and then faults the task.
		/// </summary>
		public static Task<T> GetResultOnUiThread<T>(this Activity activity, Func<T> resultFunction)
		{
			var tcs = new TaskCompletionSource<T>();
			activity.RunOnUi(() =>
			{
				try
				{
					tcs.TrySetResult(resultFunction());
				}
				catch (Exception exc)
				{
					exc.ProcessError();
					tcs.TrySetException(exc);
				}
			});
			return tcs.Task;
		}


		/// <summary>
		/// The no-result form of GetResultOnUiThread; when activity is null the action never runs
		/// and the returned task is already complete.
		/// </summary>
		public static Task WaitOnUiThread(this Activity activity, Action action)
		{
			var tcs = new TaskCompletionSource<bool>();
			if (activity != null)
			{
				activity.RunOnUi(() =>
				{
					try
					{
						action();
						tcs.TrySetResult(true);
					}
					catch (Exception exc)
					{
						exc.ProcessError();
						tcs.TrySetException(exc);
					}
				});
			}
			else
			{
				tcs.SetResult(false);
			}

			return tcs.Task;
		}

		public static void RunOnUi(this Activity activity, Action action)
		{
			if (activity != null)
			{
				activity.RunOnUiThread(action);
			}
		}


		/// <summary>
		/// Builds a delegate that posts action to the UI thread each time it is invoked, rather
		/// than posting it now.
		/// </summary>
		public static Action RunOnUiAction(this Activity activity, Action action)
		{
			return () =>
			{
				if (activity != null)
				{
					activity.RunOnUiThread(action);
				}
			};
		}


		/// <summary>
		/// Waits delayInMs away from the UI thread and then posts action; cancelling the token
		/// before the delay ends means the action is never posted.
		/// </summary>
		public static Task RunOnUiAfterDelay(this Activity activity, Action action, int delayInMs,
			CancellationToken cancelToken = default)
		{
			return Task.Run(async () =>
			{
				await Task.Delay(delayInMs, cancelToken);
				activity.RunOnUi(action);
			}, cancelToken).LogExceptions();
		}


		/// <summary>
		/// Awaits task while an optional loading dialog is shown, and dismisses the dialog
		/// afterwards. TaskCanceledException or InvalidOperationException runs cancelAction; any
		/// other exception toasts errorMessage if one is given, then calls errorAction.
		/// </summary>
		public static async void WaitForTask(this Activity activity, Task task, string waitMessage = null,
			string errorMessage = null, Action<Exception> errorAction = null,
			CancellationTokenSource cancellationTokenSource = null, Action cancelAction = null)
		{
			var _ = cancellationTokenSource?.Token;
			Dialog dialog = null;

			// Acts only when a wait message was given, since no dialog is created otherwise; the
			// dismiss is posted to the UI thread and any error it raises is ignored.
			void Dismiss()
			{
				if (!string.IsNullOrEmpty(waitMessage))
				{
					activity.RunOnUi(() =>
					{
						try
						{
							if (dialog != null)
							{
								dialog.Dismiss();
								dialog = null;
							}
						}
						catch
						{
						}
					});
				}
			}

			try
			{
				if (!string.IsNullOrEmpty(waitMessage))
				{
					// The dialog reference is set from inside the posted action, on the UI thread,
					// so Dismiss checks it for null before using it.
					activity.RunOnUi(() => dialog = activity.LoadingDialogBuilder().Show(waitMessage, cancellationTokenSource, cancelAction));
				}

				await task.LogExceptions();

				//if the dialog is showing, let's dismiss it
				Dismiss();
			}
			catch (Exception exc)
			{
				if (exc is TaskCanceledException || exc is InvalidOperationException)
				{
					cancelAction?.Invoke();
				}
				else
				{
					if (!string.IsNullOrEmpty(errorMessage))
					{
						errorMessage.ToastError();
					}

					errorAction?.Invoke(exc);
				}

				//if the dialog is showing, let's dismiss it
				Dismiss();
			}
		}


		public static CustomDialogBuilder CustomDialogBuilder(this Activity context)
		{
			return new CustomDialogBuilder(context);
		}


		public static NotificationDialogBuilder NotificationDialogBuilder(this Activity context)
		{
			return new NotificationDialogBuilder(context);
		}


		public static LoadingDialogBuilder LoadingDialogBuilder(this Activity context)
		{
			return new LoadingDialogBuilder(context);
		}


		public static FeatureDialogBuilder FeatureDialogBuilder(this Activity context)
		{
			return new FeatureDialogBuilder(context);
		}


		/// <summary>
		/// Removes focus from the focused view, if there is one; a null activity is ignored.
		/// </summary>
		public static void ClearCurrentFocus(this Activity activity)
		{
			if (activity == null)
			{
				return;
			}

			var currentFocus = activity.CurrentFocus;
			if (currentFocus != null)
			{
				currentFocus.ClearFocus();
			}
		}


		/// <summary>
		/// Both overloads call PermissionHelper.Check; the single-permission form wraps its
		/// permission in a one-item array.
		/// </summary>
		public static bool CheckPermissions(this Activity activity, string[] permissions, int requestCode,
			int rationaleResourceId = 0, bool requestPermissions = true)
		{
			return PermissionHelper.Check(activity, permissions, requestCode, rationaleResourceId, requestPermissions);
		}

		public static bool CheckPermissions(this Activity activity, string permission, int requestCode,
			int rationaleResourceId = 0, bool requestPermissions = true)
		{
			return PermissionHelper.Check(activity, new[] { permission }, requestCode, rationaleResourceId, requestPermissions);
		}


		public static void HideKeyboard(this Activity activity)
		{
			if (activity != null && activity.CurrentFocus != null)
			{
				((InputMethodManager)activity.GetSystemService(Context.InputMethodService))
					.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
			}
		}


		/// <summary>
		/// Hides the keyboard for the dialog's focused view, then again for the dialog's decor
		/// window with ImplicitOnly, so the keyboard also closes when no view in the dialog has
		/// focus.
		/// </summary>
		public static void HideKeyboardInDialog(this Activity activity, Dialog dialog)
		{
			var inputMethodManager = ((InputMethodManager)activity.GetSystemService(Context.InputMethodService));
			if (dialog.CurrentFocus != null)
			{
				inputMethodManager.HideSoftInputFromWindow(dialog.CurrentFocus.WindowToken, HideSoftInputFlags.None);
			}

			inputMethodManager.HideSoftInputFromWindow(dialog.Window.DecorView.WindowToken,
				HideSoftInputFlags.ImplicitOnly);
		}

		/// <summary>
		/// The focus request and the show request run 150 ms after posting, on the view's thread;
		/// with no activity given, ApplicationContext.Activity provides the input service.
		/// </summary>
		public static void ShowKeyboard(this EditText editText, Activity activity = null)
		{
			activity = activity ?? ApplicationContext.Activity;
			editText.PostDelayed(() =>
			{
				editText.RequestFocus();
				((InputMethodManager)activity.GetSystemService(Context.InputMethodService)).ShowSoftInput(editText,
					ShowFlags.Implicit);
			}, 150);
		}

		public static void OnViewCreate(this ActivityBase view, Bundle bundle)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnCreate(activity));
			view.LifetimeListeners.ForEach(l => l.OnCreate(view));
		}


		public static void OnViewDestroy(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnDestroy(activity));
			view.LifetimeListeners.ForEach(l => l.OnDestroy(view));
		}


		public static void OnViewStart(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnStart(activity));
			view.LifetimeListeners.ForEach(l => l.OnStart(view));
		}


		public static void OnViewRestart(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnRestart(activity));
			view.LifetimeListeners.ForEach(l => l.OnRestart(view));
		}


		public static void OnViewStop(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnStop(activity));
			view.LifetimeListeners.ForEach(l => l.OnStop(view));
		}


		public static void OnViewResume(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnResume(activity));
			view.LifetimeListeners.ForEach(l => l.OnResume(view));
		}


		public static void OnViewPause(this ActivityBase view)
		{
			view.OnLifetimeEvent((listener, activity) => listener.OnPause(activity));
			view.LifetimeListeners.ForEach(l => l.OnPause(view));
		}


		/// <summary>
		/// Passes the listener from ServiceLocator, together with the activity, to report; each
		/// OnView method calls this before it calls the per-activity listeners.
		/// </summary>
		static void OnLifetimeEvent(this ActivityBase activity, Action<IActivityLifetimeListener, ActivityBase> report)
		{
			//get the listener
			var listener = ServiceLocator.Get<IActivityLifetimeListener>();

			//this handles global events
			report(listener, activity);
		}
	}
}
