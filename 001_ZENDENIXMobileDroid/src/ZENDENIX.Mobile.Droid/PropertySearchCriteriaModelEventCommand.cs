using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{	
	/// <summary>
	/// A Command to initiate a new search request from an external interface in Blackstone
	/// </summary>
	public class PropertySearchCriteriaModelEventCommand : IPropertySearchBehaviorCommand
	{
		/// <summary>
		/// The Correlation ID of the fragment from which the new search originates
		/// </summary>
		/// <value>Our fragment's Fragment.Id</value>
		public Guid CorrelationId { get; private set; }

		/// <summary>
		/// Creates a new Command from a PropertySearchCriteriaModelEvent
		/// </summary>
		/// <param name="correlationId">The CorrelationId of the PropertySearchCriteriaModelEvent</param>
		public PropertySearchCriteriaModelEventCommand(Guid correlationId)
		{
			CorrelationId = correlationId;
		}
		
		/// <summary>
		///  Reports to the PropertySearchCriteriaModelMessage that the criteria has changed
		/// </summary>
		/// <param name="args">The search request parameters</param>
		/// <param name="defaultView">Ignored</param>
		/// <param name="viewOffMarketProperties">Ignored</param>
		public Task SearchAsync(PropertySearchRequestArgs args, CompositeFragmentType defaultView = CompositeFragmentType.Map, bool viewOffMarketProperties = false)
		{
			// Only args.Criteria is sent, so the other request fields are dropped. The publish is
			// not awaited and a completed task is returned at once, so callers cannot tell when
			// the message has been handled.
			ServiceLocator.Get<ITinyMessengerHub>()
				.PublishAsync(new PropertySearchCriteriaModelMessage(this, CorrelationId, args.Criteria));

			return Task.CompletedTask;
        }

		/// <summary>
		/// Not supported, as this call does not involve criteria model
		/// </summary>
		/// <param name="bundle">We throw a NotSupportedException</param>
		/// <returns>Nothing</returns>
		public Task SearchAsync(PropertyResultsFragmentBundle bundle)
		{
			// Always throws, so code holding this command must call the criteria overload.
			throw new NotSupportedException ();
		}
	}
}
