/*
 * Turns each JSON object of a content block into the concrete block its ContentType names, passing
 * the block's fields to that class's constructor. Only the fields each constructor takes are read,
 * and anything else in the object is ignored. A content type with no class stops reading with an
 * error.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Reads a content block as the class its ContentType names, so section lists can be read
    /// without type names in the JSON. Writing is left to the serializer.
    /// </summary>
    public class BaseContentConverter : JsonConverter
    {
        /// <summary>
        /// False makes the serializer write blocks in its normal way, so WriteJson is never
        /// reached.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => typeof(BaseContent).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            // Looks a property up by name, ignoring case. A missing one gives the type's default,
            // so an absent Text is null and an absent MaxHeight stays unset.
            T Value<T>(string name) => json.GetValue(name, StringComparison.OrdinalIgnoreCase) is JToken token ? token.ToObject<T>() : default;

            // An absent ContentType reads as the enum's default value.
            return Value<ContentType>(nameof(BaseContent.ContentType)) switch
            {
                ContentType.Paragraph => new Paragraph(Value<string>(nameof(Paragraph.Text))),
                ContentType.Subheader => new Subheader(Value<string>(nameof(Subheader.Text))),
                ContentType.ListItems => new ListItems(Value<List<string>>(nameof(ListItems.Items))),
                ContentType.Hint => new Hint(Value<string>(nameof(Hint.Title)), Value<string>(nameof(Hint.Text))),
                ContentType.Image => new Image(Value<string>(nameof(Image.Path)), Value<string>(nameof(Image.AltText)),
                    Value<int?>(nameof(Image.MaxHeight)), Value<int?>(nameof(Image.MaxWidth)), Value<string>(nameof(Image.URL))),
                var contentType => throw new JsonSerializationException($"No content class for content type {contentType}.")
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
