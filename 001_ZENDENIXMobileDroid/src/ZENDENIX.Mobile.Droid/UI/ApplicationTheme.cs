/*
 * Holds two fixed sets of resource ids, one for residential screens and one for commercial
 * screens. Get returns the commercial set only for PropertyMode.Commercial, and the residential
 * set for every other mode. Current asks AuthContext for the mode on each read, so it follows a
 * mode change without any cache. The setters are private, so only the initializers below fill the
 * values. Every property is a resource id, not a resolved colour or drawable.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The colours and backgrounds of a property mode: residential screens and commercial screens look apart
    /// </summary>
    public class ApplicationTheme
    {
        /// <summary>
        /// Shared instance that is also used for any mode other than Commercial.
        /// </summary>
        private static readonly ApplicationTheme Residential = new ApplicationTheme
        {
            LoginBackgroundDrawableId = Resource.Drawable.login_background_residential,
            LoginBackgroundGradientDrawableId = Resource.Drawable.login_background_gradient_residential,
            SplashBackgroundColorId = Resource.Color.splash_background_residential,
            ActionBarBackgroundColorId = Resource.Color.action_bar_background_residential,
            AmbientBackgroundColorId = Resource.Color.ambient_background_residential,
            AmbientBackgroundDrawableId = Resource.Drawable.ambient_background_residential,
            AmbientHeaderDrawableId = Resource.Drawable.ambient_header_residential,
            AmbientHeaderDeselectedDrawableId = Resource.Drawable.ambient_header_deselected_residential,
            AmbientSearchIndicatorArrowDrawableId = Resource.Drawable.ambient_search_indicator_arrow_residential,
            AmbientSearchIndicatorArrowReloadDrawableId = Resource.Drawable.ambient_search_indicator_arrow_reload_residential,
            MapActionsBackgroundColorId = Resource.Color.map_actions_background_residential
        };

        /// <summary>
        /// Shared instance, chosen only when the mode is exactly Commercial.
        /// </summary>
        private static readonly ApplicationTheme Commercial = new ApplicationTheme
        {
            LoginBackgroundDrawableId = Resource.Drawable.login_background_commercial,
            LoginBackgroundGradientDrawableId = Resource.Drawable.login_background_gradient_commercial,
            SplashBackgroundColorId = Resource.Color.splash_background_commercial,
            ActionBarBackgroundColorId = Resource.Color.action_bar_background_commercial,
            AmbientBackgroundColorId = Resource.Color.ambient_background_commercial,
            AmbientBackgroundDrawableId = Resource.Drawable.ambient_background_commercial,
            AmbientHeaderDrawableId = Resource.Drawable.ambient_header_commercial,
            AmbientHeaderDeselectedDrawableId = Resource.Drawable.ambient_header_deselected_commercial,
            AmbientSearchIndicatorArrowDrawableId = Resource.Drawable.ambient_search_indicator_arrow_commercial,
            AmbientSearchIndicatorArrowReloadDrawableId = Resource.Drawable.ambient_search_indicator_arrow_reload_commercial,
            MapActionsBackgroundColorId = Resource.Color.map_actions_background_commercial
        };

        /// <summary>
        /// The theme of the mode the user works in now
        /// </summary>
        public static ApplicationTheme Current => Get(AuthContext.PropertyMode);

        /// <summary>
        /// Returns one of the two shared instances, so every caller gets the same object for a
        /// given mode.
        /// </summary>
        public static ApplicationTheme Get(PropertyMode propertyMode)
        {
            return propertyMode == PropertyMode.Commercial ? Commercial : Residential;
        }

        /// <summary>
        /// A drawable resource id; resolve it with ResourceHelper.GetDrawable or a context.
        /// </summary>
        public int LoginBackgroundDrawableId { get; private set; }

        public int LoginBackgroundGradientDrawableId { get; private set; }

        /// <summary>
        /// A colour resource id; resolve it with ResourceHelper.GetColor, which returns an Android
        /// Color.
        /// </summary>
        public int SplashBackgroundColorId { get; private set; }

        public int ActionBarBackgroundColorId { get; private set; }

        /// <summary>
        /// The ambient background has both a colour id and a drawable id, and each must be resolved
        /// with the matching call.
        /// </summary>
        public int AmbientBackgroundColorId { get; private set; }

        public int AmbientBackgroundDrawableId { get; private set; }

        public int AmbientHeaderDrawableId { get; private set; }

        /// <summary>
        /// The header drawable used when the header is not selected, next to
        /// AmbientHeaderDrawableId for the selected state.
        /// </summary>
        public int AmbientHeaderDeselectedDrawableId { get; private set; }

        public int AmbientSearchIndicatorArrowDrawableId { get; private set; }

        /// <summary>
        /// The reload form of the search indicator arrow, kept beside the plain arrow.
        /// </summary>
        public int AmbientSearchIndicatorArrowReloadDrawableId { get; private set; }

        /// <summary>
        /// A colour id for the background of the map's actions.
        /// </summary>
        public int MapActionsBackgroundColorId { get; private set; }
    }
}
