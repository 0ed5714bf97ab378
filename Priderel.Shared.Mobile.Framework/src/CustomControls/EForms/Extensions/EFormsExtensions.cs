/*
 * Turns an EFormFieldModel into BSON bytes and back with Newtonsoft.Json. Both directions use the
 * same serializer settings, so the bytes written by one method can be read by the other.
 */
using System.IO;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Extensions
{
    public static class EFormsExtensions
    {
        public static byte[] ConvertEFormModelValueToByteArray(EFormFieldModel model)
        {
            if (model == null)
            {
                // A null model gives null rather than an empty array.
                return null;
            }

            var items = new MemoryStream();

            using (var writer = new BsonDataWriter(items))
            {
                // Auto type handling writes a type name only where the runtime type differs from
                // the declared one, and arrays get reference ids.
                var serializer = new JsonSerializer
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Arrays,
                    TypeNameHandling = TypeNameHandling.Auto
                };

                serializer.Serialize(writer, model);
            }

            // This runs after the writer is disposed, so every byte has been flushed.
            // MemoryStream.ToArray still works on a closed stream.
            return items.ToArray();
        }

        public static EFormFieldModel ConvertByteArrayToEFormModelValue(byte[] byteArray)
        {
            EFormFieldModel result;

            using (var reader = new BsonDataReader(new MemoryStream(byteArray)))
            {
                var serializer = new JsonSerializer
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Arrays,
                    TypeNameHandling = TypeNameHandling.Auto
                };

                result = serializer.Deserialize<EFormFieldModel>(reader);
            }

            return result;
        }
    }
}
