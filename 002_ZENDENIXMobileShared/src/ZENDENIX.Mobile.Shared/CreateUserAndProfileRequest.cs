/*
 * Carries the sign-up token, chosen password and profile for creating an account.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class CreateUserAndProfileRequest
    {
        public string SignUpToken { get; set; }
        public string Password { get; set; }
        public Sdk.ProfileModel Profile { get; set; }
    }
}
