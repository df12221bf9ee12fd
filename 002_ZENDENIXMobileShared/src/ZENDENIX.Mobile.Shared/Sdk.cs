/*
 * A plain settable model of an agent's link to an organization, holding its status, identifiers
 * and display flags, with a ToString that lists every property.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class WebOrgAgentModel
    {
        public bool IsPreferred { get; set; }
        public string OrgName { get; set; }
        public OrgStatusType OrgStatusType { get; set; }
        public string AgentIdCssClass { get; set; }
        public bool IsXButtonEnabled { get; set; }
        public bool IsAdminOverride { get; set; }
        public string OrgId { get; set; }
        public string AgentId { get; set; }
        public bool IsValid { get; set; }
        public string OfficeId { get; set; }

        /// <summary>
        /// Output reads like "WebOrgAgentModel { IsPreferred: True, OrgName: ..., OfficeId: ... }".
        /// The doubled braces in the interpolated string produce literal braces, and null strings
        /// come out empty.
        /// </summary>
        public override string ToString()
        {
            return $"WebOrgAgentModel {{ IsPreferred: {IsPreferred}, OrgName: {OrgName}, OrgStatusType: {OrgStatusType.ToString()}, AgentIdCssClass: {AgentIdCssClass}, IsXButtonEnabled: {IsXButtonEnabled}, IsAdminOverride: {IsAdminOverride}, OrgId: {OrgId}, AgentId: {AgentId}, IsValid: {IsValid}, OfficeId: {OfficeId} }}";
        }
    }
}
