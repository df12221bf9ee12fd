/*
 * Shows a banner telling the user that their brokerage does not share listings in the named
 * markets. Initialize fills in the message text and wires the banner's two buttons: one opens a
 * details screen and the other dismisses the banner. Dismissing stores a UTC time one day ahead
 * under a cache key. IsOverlayVisible reads that same key back and treats the banner as visible
 * once the stored time has passed. The static LastFragmentId makes sure the "viewed" analytics
 * event is logged once per fragment instance rather than on every read.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Droid
{
	public static class BrokerOptOutHelper
	{

		/// <summary>
		/// Cache key shared by HideOverlay, which writes the next time the banner may be shown, and
		/// IsOverlayVisible, which reads it.
		/// </summary>
		private const string SHOW_DATE = "broker-opt-out-show-date";

		public static void Initialize(View layoutView)
		{
			var container = layoutView.FindViewById<ViewGroup>(Resource.Id.brokerOptOutContainer);
			var message = container.FindViewById<TextView>(Resource.Id.brokerOptOutMessageTextView);
			var findOutMore = container.FindViewById<DrawableButton>(Resource.Id.brokerOptOutMoreInfoButton);
			var dismiss = container.FindViewById<ImageButton>(Resource.Id.brokerOptOutDismissImageButton);

			List<string> optedOutOrgNames = AuthContext.Profile.OrgNamesForMlsOfficeBrokerOptOuts;

			// The market names are comma-joined and "market" becomes "markets" past one name, e.g.
			// ["A", "B"] gives "in the A, B markets".
			message.Text = $"Your brokerage has chosen not to share listings with ZENDENIX in the {String.Join(", ", optedOutOrgNames)} {(optedOutOrgNames.Count == 1 ? "market" : "markets")}.";
			
			findOutMore.Click += (sender, e) => FindOutMore();
			dismiss.Click += (sender, e) => HideOverlay(container);			
		}

		private static void FindOutMore()
		{
			var nc = NavigationContext.Default();
			// The details fragment is added on top of the current screen, so going back returns to
			// it.
			nc.AddInsteadOfReplace = true;
			NavigationHelper.Redirect<BrokerOptOutFragment>(nc);	
			
			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Broker Opt-Out Messaging More Info Viewed"));
		}

		private static void HideOverlay(ViewGroup container)
		{
			container.Visibility = ViewStates.Gone;
			// The stored value is a UTC time one day after the dismissal, e.g. dismissing at 10:00
			// UTC hides the banner until 10:00 UTC the next day.
			ServiceLocator.Get<ICacheService>().Set(SHOW_DATE, DateTime.UtcNow.AddDays(1).ToString());
			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Broker Opt-Out Messaging Dismissed"));
		}

		/// <summary>
		/// Instance id of the fragment that was current when the "viewed" event was last logged;
		/// Guid.Empty until the first log.
		/// </summary>
		static Guid LastFragmentId = Guid.Empty;

		public static bool IsOverlayVisible
		{
			get
			{				
				string storedDate;
				bool isVisible = true;
								
				// With no stored date, for example before the first dismissal, isVisible stays
				// true.
				if (ServiceLocator.Get<ICacheService>().TryGet<string>(SHOW_DATE, out storedDate))
				{
					isVisible = DateTime.UtcNow > Convert.ToDateTime(storedDate);
				}

				if (isVisible)
				{
					//only log when the current fragment changes, not every time the state is asked for
					Guid currentFragmentId = NavigationHelper.CurrentFragment?.InstanceId ?? Guid.Empty;

					// When there is no current fragment, the id is Guid.Empty, so an event is
					// logged only if a fragment was seen before.
					if (currentFragmentId != LastFragmentId)
					{
						LastFragmentId = currentFragmentId;
						ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Broker Opt-Out Messaging Viewed"));
					}					
				}

				return isVisible;
			}
		}

	}
}
