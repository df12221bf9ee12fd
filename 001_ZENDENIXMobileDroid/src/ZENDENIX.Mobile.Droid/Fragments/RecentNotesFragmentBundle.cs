/*
 * Holds the recent-notes screen state; Notes stays null until it is loaded, or after a refresh
 * clears it.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class RecentNotesFragmentBundle : FragmentBundle
	{
		public List<PropertyWithNotesViewModel> Notes { get; set; }

		public RecentNotesFragmentBundle()
		{
		}
	}
}
