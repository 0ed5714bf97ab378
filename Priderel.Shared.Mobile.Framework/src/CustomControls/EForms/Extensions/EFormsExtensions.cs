/*
 * Round-trips an EFormFieldModel through BSON bytes. Both directions share serializer settings, so
 * arrays carry reference ids and values whose runtime type differs from the declared type carry a
 * type name. The read side adds a binder that limits which named types can be created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Extensions
{
    public static class EFormsExtensions
    {
        /// <summary>
        /// A null model yields null, not an empty array.
        /// </summary>
        public static byte[] ConvertEFormModelValueToByteArray(EFormFieldModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Disposing the writer flushes the document, and ToArray still works on the closed
            // MemoryStream.
            var items = new MemoryStream();

            using (var writer = new BsonDataWriter(items))
            {
                // These settings must match the ones in ConvertByteArrayToEFormModelValue, or the
                // type names and array reference markers written here are not read back.
                var serializer = new JsonSerializer
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Arrays,
                    TypeNameHandling = TypeNameHandling.Auto
                };

                serializer.Serialize(writer, model);
            }

            return items.ToArray();
        }

        /// <summary>
        /// A null array makes the MemoryStream constructor throw ArgumentNullException.
        /// </summary>
        public static EFormFieldModel ConvertByteArrayToEFormModelValue(byte[] byteArray)
        {
            EFormFieldModel result;

            using (var reader = new BsonDataReader(new MemoryStream(byteArray)))
            {
                var serializer = new JsonSerializer
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Arrays,
                    TypeNameHandling = TypeNameHandling.Auto,
                    SerializationBinder = new EFormTypesBinder()
                };

                result = serializer.Deserialize<EFormFieldModel>(reader);
            }

            return result;
        }

        /// <summary>
        /// Binds only the type names a stored field holds: the form's models, lists of them and
        /// plain objects; any other name fails the read.
        /// </summary>
        private sealed class EFormTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The name is resolved normally first, so the check runs on the actual Type before
                // any instance is created.
                var type = base.BindToType(assemblyName, typeName);

                return IsFormType(type) ? type : throw new JsonSerializationException($"Type {typeName} is not a form value.");
            }

            /// <summary>
            /// The check recurses into List type arguments, so List&lt;List&lt;T&gt;&gt; passes
            /// when T is in the models' namespace. An array type or a Dictionary fails, because
            /// only List&lt;&gt; is unwrapped.
            /// </summary>
            private static bool IsFormType(Type type)
                => type == typeof(object) || type.Namespace == typeof(EFormFieldModel).Namespace
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsFormType(type.GetGenericArguments()[0]));
        }
    }
}
