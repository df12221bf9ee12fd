/*
 * Gives the map screens the app's generated resource ids under names shaped like Android's R
 * class: R.dimen, R.drawable, R.string and R.id. Each constant is set from the matching field of
 * the aliased Resource class, so the values match the generated ids at build time. Because they
 * are const, each value is copied into the code that reads it when that code is compiled. Code in
 * another assembly keeps the old number until it is rebuilt against new ids.
 */
using Resource = ZENDENIX.Mobile.Droid.Resource;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Constants shared by the map screens; R names the app's resources as Android's R class does
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// The nested classes use lowercase names so a reference reads R.id.btn_draw, as it would
        /// against Android's own R class. Declaring them const requires the Resource fields to be
        /// compile-time constants.
        /// </summary>
        public static class R
        {
            public static class dimen
            {
                /// <summary>
                /// This is a dimension resource id, not a size; turning it into pixels needs the
                /// Resources of a Context.
                /// </summary>
                public const int margin_normal = Resource.Dimension.margin_normal;
            }

            public static class drawable
            {
                /// <summary>
                /// These are drawables for the map controls; parcels and notify_parcels each come
                /// as an _on and an _off image.
                /// </summary>
                public const int ic_check_circle = Resource.Drawable.ic_check_circle;
                public const int ic_maps_satellite_on = Resource.Drawable.ic_maps_satellite_on;
                public const int ic_maps_terrain_on = Resource.Drawable.ic_maps_terrain_on;
                public const int ic_maps_traffic_on = Resource.Drawable.ic_maps_traffic_on;
                public const int ic_notify_parcels_off = Resource.Drawable.ic_notify_parcels_off;
                public const int ic_notify_parcels_on = Resource.Drawable.ic_notify_parcels_on;
                public const int ic_parcels_off = Resource.Drawable.ic_parcels_off;
                public const int ic_parcels_on = Resource.Drawable.ic_parcels_on;
                public const int ic_warning = Resource.Drawable.ic_warning;
            }

            /// <summary>
            /// The @ prefix lets the C# keyword string serve as the class name.
            /// </summary>
            public static class @string
            {
                public const int map_zoom_in = Resource.String.map_zoom_in;
                public const int map_zoom_in_draw = Resource.String.map_zoom_in_draw;
            }

            public static class id
            {
                /// <summary>
                /// These are view ids from the layouts; each keeps the generated field's exact
                /// name, including mixed casing such as btn_map_type_standard beside
                /// checkMapTypeStandard.
                /// </summary>
                public const int btnCollapseMapActions = Resource.Id.btnCollapseMapActions;
                public const int btnDisableUpToDateLocation = Resource.Id.btnDisableUpToDateLocation;
                public const int btnEnableUpToDateLocation = Resource.Id.btnEnableUpToDateLocation;
                public const int btn_distance = Resource.Id.btn_distance;
                public const int btn_draw = Resource.Id.btn_draw;
                public const int btn_map_actions = Resource.Id.btn_map_actions;
                public const int btn_map_actions_container = Resource.Id.btn_map_actions_container;
                public const int btn_map_type_cancel = Resource.Id.btn_map_type_cancel;
                public const int btn_map_type_satellite = Resource.Id.btn_map_type_satellite;
                public const int btn_map_type_standard = Resource.Id.btn_map_type_standard;
                public const int btn_map_type_terrain = Resource.Id.btn_map_type_terrain;
                public const int btn_map_view = Resource.Id.btn_map_view;
                public const int btn_parcels = Resource.Id.btn_parcels;
                public const int btn_refresh = Resource.Id.btn_refresh;
                public const int btn_schools = Resource.Id.btn_schools;
                public const int btn_schools_cancel = Resource.Id.btn_schools_cancel;
                public const int btn_schools_search_full = Resource.Id.btn_schools_search_full;
                public const int btn_schools_search_nearby = Resource.Id.btn_schools_search_nearby;
                public const int btn_traffic_counts = Resource.Id.btn_traffic_counts;
                public const int btn_travel_time = Resource.Id.btn_travel_time;
                public const int checkMapTypeSatellite = Resource.Id.checkMapTypeSatellite;
                public const int checkMapTypeStandard = Resource.Id.checkMapTypeStandard;
                public const int checkMapTypeTerrain = Resource.Id.checkMapTypeTerrain;
                public const int input_lock_overlay = Resource.Id.input_lock_overlay;
                public const int map_actions = Resource.Id.map_actions;
                public const int map_school_options = Resource.Id.map_school_options;
                public const int map_view_options = Resource.Id.map_view_options;
            }
        }
    }
}
