/*
 * Runs an ordered list of asynchronous data tasks for one key and records the run in a static
 * dictionary, so a second call with the same key returns at once. While the entry exists, progress
 * and error messages and the cancellation source are read from it. After the last task the key is
 * announced through the messenger hub when it parses as a Guid, and the entry is then removed. The
 * hasData delegate gates the callbacks: Success and Error run only when it returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public static class DataServiceStore
	{
		#region Static Fields
		private static Dictionary<string, FragmentDataTasks> data = new Dictionary<string, FragmentDataTasks>();
		#endregion

		#region Static Methods
		public static async Task<bool> Call(Guid id, string fragmentName, Func<List<DataTask>> buildDataTasks, CancellationTokenSource cts, Func<bool> hasData)
		{
			return await Call(id.ToString(), fragmentName, buildDataTasks, cts, hasData);
		}

		/// <summary>
		/// Returns true when a run for this id is already active and false after finishing; a
		/// failing task builder returns false when hasData is false and rethrows otherwise.
		/// </summary>
		public static async Task<bool> Call(string id, string fragmentName, Func<List<DataTask>> buildDataTasks, CancellationTokenSource cts, Func<bool> hasData)
		{
			if (InProgress(id))
				return true;

			List<DataTask> dataTasks;
			var currentPosition = "";
			try
			{
				currentPosition += "1,";
				dataTasks = buildDataTasks();
				currentPosition += "2,";
			}
			catch
			{
				if (!hasData())
					return false;

				throw;
			}

			lock (data)
				data[id] = new FragmentDataTasks { Tasks = dataTasks, CancellationTokenSource = cts };

			await Call(dataTasks, hasData);

			Notify(id);
			Remove(id);

			return false;
		}

		private static async Task Call(List<DataTask> dataTasks, Func<bool> hasData)
		{
			int i = 0;
			foreach (var task in dataTasks)
			{
				try
				{
					// Tasks run one at a time in list order; a throw from TaskFactory lands in the
					// outer catch, which reports it and then runs Error and Finally.
					await task.TaskFactory();

					try
					{
						if (task.Success != null && hasData())
							task.Success();
					}
					catch (Exception)
					{
						// A throwing Success stops the remaining tasks when hasData is false;
						// otherwise the rethrow reaches the outer catch and is handled like a
						// failed task.
						if (!hasData())
							break;

						throw;
					}

					if (task.Finally != null)
						task.Finally();
				}
				catch (Exception e)
				{
					// Web exceptions skip ProcessError, but every failure still shows the toast.
					if(!(e is System.Net.WebException))
						TaskActionsDroid.ProcessError(e);
					TaskActionsDroid.ToastError("Error retrieving data");

					if (task.Error != null && hasData())
						task.Error();

					if (task.Finally != null)
						task.Finally();
				}

				i++;
			}
		}

		private static void Notify(string id)
		{
			Guid guid;
			if (Guid.TryParse(id, out guid))
			{
				var hub = ServiceLocator.Get<ITinyMessengerHub>();
				var message = new FragmentDisplayMessage(new object(), guid);
				hub.PublishAsync(message);
			}
		}

		public static bool InProgress(Guid id)
		{
			return InProgress(id.ToString());
		}

		public static bool InProgress(string id)
		{
			lock (data)
				return data.ContainsKey(id);
		}

		public static string GetProgressMessage(string id)
		{
			if (!InProgress(id))
				return null;

			lock (data)
				return data.ContainsKey(id) && data[id].Tasks.Any() ? data[id].Tasks.First().ProgressMessage : null;
		}

		public static string GetErrorMessage(string id)
		{
			if (!InProgress(id))
				return null;

			lock (data)
				return data.ContainsKey(id) && data[id].Tasks.Any() ? data[id].Tasks.First().ErrorMessage : null;
		}

		public static CancellationTokenSource GetCancellationTokenSource(Guid id)
		{
			return GetCancellationTokenSource(id.ToString());
		}

		public static CancellationTokenSource GetCancellationTokenSource(string id)
		{
			// Outside a run, a fresh source is returned and not stored.
			return InProgress(id) ? data[id].CancellationTokenSource : new CancellationTokenSource();
		}

		public static void Remove(Guid id)
		{
			Remove(id.ToString());
		}

		public static void Remove(string id)
		{
			lock (data)
				data.Remove(id);
		}
		#endregion
	}

	public class FragmentDataTasks
	{
		#region Properties
		public List<DataTask> Tasks { get; set; }

		public CancellationTokenSource CancellationTokenSource { get; set; }
		#endregion
	}

	public class DataTask
	{
		#region Properties
		public Func<Task> TaskFactory { get; set; }

		public string ProgressMessage { get; set; }

		public string ErrorMessage { get; set; }

		public Action Success { get; set; }

		public Action Error { get; set; }

		public Action Finally { get; set; }
		#endregion
	}
}
