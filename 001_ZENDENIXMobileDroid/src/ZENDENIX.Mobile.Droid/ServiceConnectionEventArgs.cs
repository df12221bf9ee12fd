/*
 * Event data telling ConnectionChanged handlers whether the binder connected or disconnected.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
	public class ServiceConnectionEventArgs : EventArgs
	{
		public bool IsConnected { get; private set; }

		public ServiceConnectionEventArgs(bool isConnected)
		{
			IsConnected = isConnected;
		}
	}
}
