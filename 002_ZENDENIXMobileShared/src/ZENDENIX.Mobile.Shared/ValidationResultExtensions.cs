using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public static class ValidationResultExtensions
    {
        /// <summary>
        /// Adds a failed validation of the given member.
        /// </summary>
        public static void Add(this List<ValidationResult> results, string errorMessage, string memberName)
        {
            results.Add(new ValidationResult(errorMessage, memberName));
        }

        /// <summary>
        /// Finds the first failed validation of the given member.
        /// </summary>
        public static bool TryGetValidationResult(this List<ValidationResult> results, string memberName, out ValidationResult result)
        {
            result = results?.FirstOrDefault(r => r.MemberName == memberName);
            return result != null;
        }
    }
}
