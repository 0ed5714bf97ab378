using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	/// <summary>
	/// Reads a form element as the class its ElementType names, so lists of the abstract element
	/// types can be read without type names in the JSON. Writing is left to the serializer.
	/// </summary>
	public class MaternityDIGElementConverter : JsonConverter
	{
		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType) => typeof(MaternityDIGElementBase).IsAssignableFrom(objectType);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}

			var json = JObject.Load(reader);
			var elementType = json.GetValue(nameof(MaternityDIGElementBase.ElementType), StringComparison.OrdinalIgnoreCase)?.ToObject<MaternityDIGElementType>();
			// A concrete element type asked for by name needs no type field.
			MaternityDIGElementBase element = elementType == null && !objectType.IsAbstract ? (MaternityDIGElementBase)Activator.CreateInstance(objectType) : elementType switch
			{
				MaternityDIGElementType.Group => new MaternityDIGGroup(),
				MaternityDIGElementType.Line => new MaternityDIGLine(),
				MaternityDIGElementType.Text or MaternityDIGElementType.TextArea => new MaternityDIGTextBox(),
				MaternityDIGElementType.PickList => new MaternityDIGPickList(),
				MaternityDIGElementType.Label => new MaternityDIGLabel(),
				MaternityDIGElementType.Date => new MaternityDIGDate(),
				MaternityDIGElementType.InfoBox => new MaternityDIGInfoBox(),
				MaternityDIGElementType.Button => new MaternityDIGButton(),
				_ => throw new JsonSerializationException($"No form element class for element type {elementType}.")
			};

			// Populate fills the new element without coming back through this converter.
			serializer.Populate(json.CreateReader(), element);
			return element;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
	}
}
