/*
 * Gives subclasses shared Json.NET settings through a protected field. The settings use camel-case
 * names, omit null members, keep default values, write type names when the runtime type differs
 * from the declared one, produce compact output and allow non-public default constructors.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BadgerNotes.Data.Repositories
{
    public class RepositoryBase
    {
        protected JsonSerializerSettings DefaultJsonSerializerSettings =
            new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                TypeNameHandling = TypeNameHandling.Auto,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };
    }
}
