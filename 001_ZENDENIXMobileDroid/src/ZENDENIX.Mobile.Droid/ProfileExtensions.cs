using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class ProfileExtensions
    {
        /// <summary>
        /// Create a new ProfileModel that shares no values with the given one, so it can be edited and dropped.
        /// </summary>
        public static ProfileModel DeepClone(this ProfileModel profile)
        {
            if (profile == null)
                return null;

            // This is a JSON round trip. Only members the serializer writes survive; any others
            // come back as their defaults.
            var serializer = ObjectSerializer.Default;
            return serializer.JsonDeserialize<ProfileModel>(serializer.JsonSerialize(profile));
        }
    }
}
