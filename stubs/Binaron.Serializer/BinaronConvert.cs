// Stand-in for Binaron.Serializer, which the registry does not serve: only the members that CYRAREX.Shared calls.
// The encoding is handed to Newtonsoft.Json; an object whose type has an identifier provider is written with
// that identifier and read back through the factory for its type, so each column returns as its own class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Binaron.Serializer.CustomObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Binaron.Serializer
{
    public class SerializerOptions
    {
        public bool SkipNullValues { get; set; }
        public List<ICustomObjectIdentifierProvider> CustomObjectIdentifierProviders { get; } = new List<ICustomObjectIdentifierProvider>();
    }

    public class DeserializerOptions
    {
        public List<ICustomObjectFactory> CustomObjectFactories { get; } = new List<ICustomObjectFactory>();
    }

    public static class BinaronConvert
    {
        private const string IdentifierKey = "$identifier";

        public static void Serialize<T>(T obj, Stream stream, SerializerOptions options)
        {
            JsonSerializer serializer = new JsonSerializer
            {
                NullValueHandling = options.SkipNullValues ? NullValueHandling.Ignore : NullValueHandling.Include
            };
            serializer.Converters.Add(new IdentifiedObjectWriter(options.CustomObjectIdentifierProviders));
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            {
                serializer.Serialize(writer, obj, typeof(T));
            }
        }

        public static T Deserialize<T>(Stream stream, DeserializerOptions options)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new IdentifiedObjectReader(options.CustomObjectFactories));
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8, false, 1024, true)))
            {
                return serializer.Deserialize<T>(reader);
            }
        }

        private class IdentifiedObjectWriter : JsonConverter
        {
            private readonly List<ICustomObjectIdentifierProvider> providers;

            public IdentifiedObjectWriter(List<ICustomObjectIdentifierProvider> providers)
            {
                this.providers = providers;
            }

            public override bool CanRead => false;

            public override bool CanConvert(Type objectType) => providers.Any(p => p.Type.IsAssignableFrom(objectType));

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Type objectType = value.GetType();
                JsonObjectContract contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(objectType);
                writer.WriteStartObject();
                writer.WritePropertyName(IdentifierKey);
                serializer.Serialize(writer, providers.First(p => p.Type.IsAssignableFrom(objectType)).GetIdentifier(objectType));
                foreach (JsonProperty property in contract.Properties.Where(p => !p.Ignored && p.Readable))
                {
                    object propertyValue = property.ValueProvider.GetValue(value);
                    if (propertyValue == null && serializer.NullValueHandling == NullValueHandling.Ignore)
                    {
                        continue;
                    }
                    writer.WritePropertyName(property.PropertyName);
                    serializer.Serialize(writer, propertyValue);
                }
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        private class IdentifiedObjectReader : JsonConverter
        {
            private readonly List<ICustomObjectFactory> factories;

            public IdentifiedObjectReader(List<ICustomObjectFactory> factories)
            {
                this.factories = factories;
            }

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => factories.Any(f => f.Type.IsAssignableFrom(objectType));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                JObject json = JObject.Load(reader);
                object identifier = (json[IdentifierKey] as JValue)?.Value;
                json.Remove(IdentifierKey);
                object target = factories.First(f => f.Type.IsAssignableFrom(objectType)).Create(identifier);
                serializer.Populate(json.CreateReader(), target);
                return target;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}

namespace Binaron.Serializer.CustomObject
{
    public interface ICustomObjectIdentifierProvider
    {
        Type Type { get; }
        object GetIdentifier(Type objectType);
    }

    public interface ICustomObjectFactory
    {
        Type Type { get; }
        object Create(object identifier);
    }

    public abstract class CustomObjectIdentifierProvider<T> : ICustomObjectIdentifierProvider
    {
        public Type Type => typeof(T);

        public abstract object GetIdentifier(Type objectType);
    }

    public abstract class CustomObjectFactory<T> : ICustomObjectFactory
    {
        public Type Type => typeof(T);

        public abstract object Create(object identifier);
    }
}
