/*
 * Converts objects to and from XML text with DataContractSerializer. Serialize uses the object's
 * runtime type, so a null object fails at GetType, while Deserialize reads as the requested type
 * T.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Priderel.PatientPortal.ServiceModels
{
    public class SerialiserHelper
    {
        public static string Serialize(object obj)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
                serializer.WriteObject(memoryStream, obj);
                // Rewinds after writing so ReadToEnd starts at the beginning of the XML; without
                // it the result would be an empty string.
                memoryStream.Position = 0;
                return reader.ReadToEnd();
            }
        }

        public static T Deserialize<T>(string rawXml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(rawXml)))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
