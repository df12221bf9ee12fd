/*
 * A member record: an optional numeric id, first and last name, email address and a list of agent
 * models.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public class NrdsMember
    {
        public int? NrdsId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public List<Sdk.WebOrgAgentModel> OrgAgentInfos { get; set; }
    }
}
