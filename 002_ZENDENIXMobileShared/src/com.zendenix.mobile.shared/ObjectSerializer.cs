using ZENDENIX.Mobile.Droid;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The JSON serializers: the web api's and the device storage's
    /// </summary>
    public static class ObjectSerializer
    {
        private class ApiSerializer : JsonSerializerBase
        {
        }

        public static JsonSerializerBase Api { get; } = new ApiSerializer();

        public static JsonSerializerBase Default => ObjectSerializerDroid.Default;
    }
}
