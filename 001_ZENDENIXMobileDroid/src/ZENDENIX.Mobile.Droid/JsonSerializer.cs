/*
 * Provides a shared JSON serializer built on Newtonsoft.Json whose settings come from an
 * overridable factory method. The base constructor builds the settings and a reusable
 * JsonSerializer once. The string methods go through JsonConvert with those settings, while the
 * reader overload uses the cached serializer. DroidSerializer supplies the app's settings and is
 * exposed as the single static instance ObjectSerializerDroid.Default.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZENDENIX.Mobile.Droid
{
    public static class ObjectSerializerDroid
    {
        static JsonSerializerBase @default = new DroidSerializer();
        public static JsonSerializerBase Default => @default;
    }

    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public abstract class JsonSerializerBase
    {
        private JsonSerializer serializer;

        protected JsonSerializerBase()
        {
            // CreateSettings is virtual and runs from the base constructor, before a subclass's
            // constructor body, so an override must not read subclass fields.
            JsonSerializerSettings = CreateSettings();
            // This serializer is built once from the settings, so later edits to
            // JsonSerializerSettings reach the string methods but not the reader overload.
            serializer = JsonSerializer.Create(JsonSerializerSettings);
        }

        public JsonSerializerSettings JsonSerializerSettings { get; private set; }

        protected virtual JsonSerializerSettings CreateSettings()
        {
            return new JsonSerializerSettings();
        }

        public virtual string JsonSerialize<T>(T graph)
        {
            return JsonConvert.SerializeObject(graph, JsonSerializerSettings);
        }

        public virtual T JsonDeserialize<T>(string graph, bool throwExceptions = true)
        {
            // A null input returns default(T), e.g. null for classes and 0 for int; with
            // throwExceptions false, any parse error also returns default(T).
            if (graph == null)
                return default;

            try
            {
                return JsonConvert.DeserializeObject<T>(graph, JsonSerializerSettings);
            }
            catch
            {
                if (throwExceptions)
                    throw;

                return default;
            }
        }

        public virtual T JsonDeserialize<T>(JsonTextReader graph, bool throwExceptions = true)
        {
            if (graph == null)
                return default;

            try
            {
                return serializer.Deserialize<T>(graph);
            }
            catch
            {
                if (throwExceptions)
                    throw;

                return default;
            }
        }

    }

    public class DroidSerializer : JsonSerializerBase
    {
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        protected override JsonSerializerSettings CreateSettings()
        {
            // Omits null properties, writes $type only where the runtime type differs from the
            // declared one, and skips reference loops instead of throwing.
            return new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new ZENDENIX.Mobile.Shared.ObjectSerializer.StorageResolver(),
                TypeNameHandling = TypeNameHandling.Auto,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }
    }
}
