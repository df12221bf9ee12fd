namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A failed validation: the message to show and the name of the member that failed.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult()
        {
        }

        public ValidationResult(string errorMessage, string memberName)
        {
            ErrorMessage = errorMessage;
            MemberName = memberName;
        }

        public string ErrorMessage { get; set; }

        public string MemberName { get; set; }

        public override string ToString()
        {
            return MemberName + ": " + ErrorMessage;
        }
    }
}
