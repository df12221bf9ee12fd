/*
 * Carries a sign-up status and the member's email address.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class NrdsMemberStep1Response
    {
        public AuthEnums.SignUpStatus SignupStatus { get; set; }
        public string ActualNrdsEmailAddress { get; set; }
    }
}
