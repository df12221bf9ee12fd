using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Sign-up step 3: the preferred mode and the MLS / CIE listing sources with the agent's id in each
    /// </summary>
    public class SignupStep3Model : IValidatable
    {
        public PropertyMode? PreferredPropertyMode { get; set; }

        public List<ListingSource> ListingSources { get; set; } = new List<ListingSource>();

        public List<LookupViewModelOfNullableInt32> States { get; set; }

        public List<OrgLookupViewModel> Organizations { get; set; }

        public LookupViewModelOfNullableInt32 SelectedState { get; set; }

        public OrgLookupViewModel SelectedOrganization { get; set; }

        public string AgentId { get; set; }

        /// <summary>
        /// Checks the listing source being added: state, organization and, but for a CIE, the agent id
        /// </summary>
        public List<ValidationResult> Validate()
        {
            var results = new List<ValidationResult>();
            if (SelectedState == null)
            {
                results.Add("Select a state", nameof(SelectedState));
            }

            if (SelectedOrganization == null)
            {
                results.Add("Select an organization", nameof(SelectedOrganization));
            }
            else if (SelectedOrganization.StatusType != OrgStatusType.Cie && string.IsNullOrWhiteSpace(AgentId))
            {
                results.Add("Enter your agent ID", nameof(AgentId));
            }

            return results;
        }

        /// <summary>
        /// The request that creates the account of steps 2 and 3
        /// </summary>
        public CreateUserAndProfileRequest ToRequest(SignupStep2Model step2)
        {
            // Names and e-mail address are trimmed. The password is passed exactly as entered.
            var profile = new ProfileModel
            {
                FirstName = step2.FirstName?.Trim(),
                LastName = step2.LastName?.Trim(),
                PrimaryEmailAddress = step2.EmailAddress?.Trim(),
                PreferredPropertyMode = PreferredPropertyMode
            };

            return new CreateUserAndProfileRequest
            {
                SignUpToken = step2.Token,
                Password = step2.Password,
                Profile = AddOrgAgents(profile, ListingSources)
            };
        }

        /// <summary>
        /// Sets the profile's MLS / CIE agent ids to the listing sources, keeping what the profile knew of each
        /// </summary>
        public ProfileModel AddOrgAgents(ProfileModel profile, List<ListingSource> listingSources)
        {
            // An existing agent is reused only when both OrgId and AgentId match. A changed agent
            // id gets a new model, so older flags are not carried over.
            var existing = profile.OrgAgents ?? new List<WebOrgAgentModel>();
            // Replaces the profile's OrgAgents. Sources with no organization are dropped, and a
            // null list leaves OrgAgents empty.
            profile.OrgAgents = (listingSources ?? new List<ListingSource>())
                .Where(s => s.Organization != null)
                .Select(s =>
                {
                    var agent = existing.FirstOrDefault(a => a.OrgId == s.Organization.OrgId && a.AgentId == s.AgentId) ?? new WebOrgAgentModel();
                    agent.OrgId = s.Organization.OrgId;
                    agent.OrgName = s.Organization.Name;
                    agent.OrgStatusType = s.Organization.StatusType;
                    agent.AgentId = s.AgentId;
                    agent.IsPreferred = s.IsPreferred;
                    agent.IsAdminOverride = s.IsAdminOverride;
                    // IsValid can only become true here, so an agent that was valid stays valid.
                    agent.IsValid = agent.IsValid || s.IsAgentIdValid;
                    return agent;
                })
                .ToList();

            return profile;
        }
    }
}
