/*
 * Declares a contract for objects that validate themselves, returning a list of results.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public interface IValidatable
    {
        List<ValidationResult> Validate();
    }
}
