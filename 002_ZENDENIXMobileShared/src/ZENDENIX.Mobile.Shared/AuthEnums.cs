/*
 * Three nested enums carry the outcomes of sign-in, password reset and sign-up. Every member has
 * an explicit number, so values keep their meaning when stored or compared as integers, whatever
 * the declaration order.
 */
namespace ZENDENIX.Mobile.Shared
{
    public static class AuthEnums
    {
        public enum AuthorizationStatus
        {
            Unknown = -1,
            Success = 0,
            PasswordOrEmailInvalid = 1,
            AccountLockedOut = 2,
            AccountDisabled = 3,
            NrdsInactive = 4,
            NrdsIdNotFound = 5,
            NrdsNoAccess = 6,
            Failure = 7,
            InvalidToken = 8,
            SessionTimedOut = 9,
            /// <summary>
            /// Numbering skips 10 and 11 here, so casting the integer 10 or 11 to this enum gives a
            /// value with no member name.
            /// </summary>
            Expired = 12,
            AgentIdInvalid = 13,
            ParentAccountIsInvalid = 14,
            AssistantDisallowed = 15
        }

        public enum ForgotPasswordStatus
        {
            Success = 0,
            UnknownEmail = 1,
            AccountDisabled = 2,
            Error = 3
        }

        public enum SignUpStatus
        {
            Success = 0,
            NrdsIdNotFound = 1,
            NrdsInactive = 2,
            NrdsNoAccess = 3,
            DuplicateNrds = 4,
            DuplicateEmail = 5,
            PasswordInvalid = 6,
            MissingNrdsEmail = 7,
            MaxUsersLimitReached = 8,
            InvalidToken = 9,
            NrdsNoAccessStaff = 10,
            AgentIdInvalid = 11,
            EmailSent = 12,
            UnsupportedClientVersion = 13,
            /// <summary>
            /// Error sits at 100, apart from the unbroken 0 to 13 run above it.
            /// </summary>
            Error = 100
        }

        
    }
}
