/*
 * Holds an optional per-bundle property mode; when none is set, PropertyMode falls back to the
 * mode held by AuthContext.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Microsoft.Extensions.DependencyInjection;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class FragmentBundle
    {
        public PropertyMode? CurrentPropertyMode { get; set; }
        
        public PropertyMode PropertyMode
        {
            get { return this.CurrentPropertyMode ?? AuthContext.PropertyMode; }
        }
    }
}
