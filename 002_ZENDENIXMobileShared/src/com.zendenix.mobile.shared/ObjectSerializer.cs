using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENDENIX.Mobile.Droid;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The JSON serializers: the web api's and the device storage's
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// Reads and writes every member of the api's models: a [DataContract] view model
        /// also carries the members of its base class, which have no [DataMember]
        /// </summary>
        private class ApiSerializer : JsonSerializerBase
        {
            protected override JsonSerializerSettings CreateSettings()
            {
                return new JsonSerializerSettings { ContractResolver = new AllMembersResolver() };
            }
        }

        private class AllMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                return base.CreateProperty(member, memberSerialization == MemberSerialization.OptIn ? MemberSerialization.OptOut : memberSerialization);
            }
        }

        public static JsonSerializerBase Api { get; } = new ApiSerializer();

        public static JsonSerializerBase Default => ObjectSerializerDroid.Default;
    }
}
