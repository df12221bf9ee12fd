/*
 * Pairs a sign-up status with a member record.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class NrdsMemberResponse
    {
        public AuthEnums.SignUpStatus Status { get; set; }
        public NrdsMember NrdsMember { get; set; }
    }
}
