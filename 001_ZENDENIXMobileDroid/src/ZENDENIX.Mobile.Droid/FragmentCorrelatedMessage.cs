using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// A message meant for one fragment: the correlation id is the instance id of the fragment (or of its container)
	/// </summary>
	public class FragmentCorrelatedMessage<TContent> : GenericTinyMessage<TContent>
	{
		public Guid CorrelationId { get; private set; }

		public FragmentCorrelatedMessage(object sender, Guid correlationId, TContent content)
			: base(sender, content)
		{
			CorrelationId = correlationId;
		}
	}

	public class FragmentCorrelatedMessage : FragmentCorrelatedMessage<object>
	{
		public FragmentCorrelatedMessage(object sender, Guid correlationId, object content)
			: base(sender, correlationId, content) { }
	}
}
