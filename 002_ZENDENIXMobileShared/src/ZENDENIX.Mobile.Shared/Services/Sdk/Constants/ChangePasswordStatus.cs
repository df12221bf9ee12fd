namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ChangePasswordStatus
    {
        /// <summary>
        /// The success
        /// </summary>
        Success,
        /// <summary>
        /// The current password invalid
        /// </summary>
        CurrentPasswordInvalid,
        /// <summary>
        /// The account locked out
        /// </summary>
        AccountLockedOut,
        Error,
        ExceededCap,
        NewPasswordNotAllowed,
        TokenInvalid,
        AccountDisabled
    }
}
