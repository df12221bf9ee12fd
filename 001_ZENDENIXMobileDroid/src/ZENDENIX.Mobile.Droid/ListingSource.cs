using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// An MLS / CIE the agent gets listings from, with the agent's id there
    /// </summary>
    public class ListingSource
    {
        public LookupViewModelOfNullableInt32 State { get; set; }

        public OrgLookupViewModel Organization { get; set; }

        public string AgentId { get; set; }

        /// <summary>
        /// Only a flag; nothing in this class checks AgentId against it.
        /// </summary>
        public bool IsAgentIdValid { get; set; }

        public bool IsPreferred { get; set; }

        public bool IsAdminOverride { get; set; }
    }
}
