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
                // OptIn, the mode of a [DataContract] type, is widened to OptOut, so members
                // without [DataMember] are read and written too. Other modes pass through
                // unchanged.
                return base.CreateProperty(member, memberSerialization == MemberSerialization.OptIn ? MemberSerialization.OptOut : memberSerialization);
            }
        }

        /// <summary>
        /// The device storage's names (camel case), keeping the members a [DataContract] view model inherits from
        /// a base class without [DataContract] (a ReportViewModel handed on in an intent keeps its ReportId and ReportUrl)
        /// </summary>
        public class StorageResolver : CamelCasePropertyNamesContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                // DeclaringType of an inherited property is the base class. So only members
                // declared on a class without [DataContract] are widened, and a [DataContract]
                // class's own members still need [DataMember].
                var inherited = memberSerialization == MemberSerialization.OptIn && member.DeclaringType.GetCustomAttribute<System.Runtime.Serialization.DataContractAttribute>() == null;
                return base.CreateProperty(member, inherited ? MemberSerialization.OptOut : memberSerialization);
            }
        }

        /// <summary>
        /// One shared instance, created when the class is initialised.
        /// </summary>
        public static JsonSerializerBase Api { get; } = new ApiSerializer();

        /// <summary>
        /// Read through on every access, not cached here.
        /// </summary>
        public static JsonSerializerBase Default => ObjectSerializerDroid.Default;
    }
}
